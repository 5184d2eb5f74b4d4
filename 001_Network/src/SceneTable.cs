/*
 * Table base for scenes with a serialized root of 3D models; subclasses supply the Init coroutine,
 * which reports progress through a callback, and destroying the table also destroys that root.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class SceneTable : Table
{
    [SerializeField]
    Transform m_3DObjectsRoot;

    public abstract IEnumerator Init(Session _Info, Action<float> _LoadProgressUpdate);

    public Transform ModelsRoot
    {
        get
        {
            return m_3DObjectsRoot;
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_3DObjectsRoot != null)
        {
            DestroyImmediate(m_3DObjectsRoot.gameObject);
        }
    }
}
