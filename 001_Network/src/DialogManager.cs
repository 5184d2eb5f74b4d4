/*
 * A Unity component that tracks open dialogs and shows or hides them all together. The single
 * static instance is set in Awake and cleared in OnDestroy. Two resolver delegates decide, for
 * each BehaviourType, whether a dialog may start and whether it should hide; Start installs the
 * default resolvers. Hide clears the visible flag at once but hides the dialogs only after half a
 * second, and Show cancels that pending hide. RemoveAt asks dialogs to remove themselves and drops
 * each from the list only once it reports removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/DialogManager")]
public class DialogManager : MonoBehaviour
{
    public static DialogManager instance;
    bool m_Visible = true;
    List<UIDialog> m_List = new List<UIDialog>();

    public static bool StartResolver(UIDialog.BehaviourType _Type)
    {
        // HideIfInvisible dialogs start only while the manager is visible; every other type always
        // starts. This reads the static instance, so a DialogManager must exist.
        return _Type == UIDialog.BehaviourType.HideIfInvisible ? instance.Visible : true;
    }

    public static bool HideResolver(UIDialog.BehaviourType _Type)
    {
        // Every type except Nothing is hidden with the manager.
        return _Type != UIDialog.BehaviourType.Nothing;
    }

    public bool Visible
    {
        get { return m_Visible; }
    }

    /// <summary>
    /// Can be replaced at runtime. When it is null, the ResolveFor methods use fixed defaults
    /// instead.
    /// </summary>
    public System.Func<UIDialog.BehaviourType, bool> OnStartResolver { get; set; }

    public System.Func<UIDialog.BehaviourType, bool> OnHideResolver { get; set; }

    public bool IsAnyDialogActive
    {
        get { return (m_List != null) ? m_List.Count > 0 : false; }
    }

    void Awake()
    {
        instance = this;
    }

    // ---------------------------------------------------------------------------
    void Start()
    {
        OnStartResolver = StartResolver;
        OnHideResolver = HideResolver;
    }

    // ---------------------------------------------------------------------------
    void OnDestroy()
    {
        instance = null;
    }

    // ---------------------------------------------------------------------------
    public void RemoveAt(string _ID)
    {
        if (string.IsNullOrEmpty(_ID))
        {
            return;
        }

        // Matches are collected first, because changing m_List while iterating over it in foreach
        // would throw.
        System.Collections.Generic.List<UIDialog> ListToRemove = new System.Collections.Generic.List<UIDialog>();
        foreach (UIDialog item in m_List)
        {
            if (item.ID == _ID)
            {
                ListToRemove.Add(item);
            }
        }

        foreach (UIDialog dialog in ListToRemove)
        {
            // The entry leaves m_List only when the dialog raises OnRemove, not at the moment
            // Remove is called.
            dialog.OnRemove += (UINode _dialog) =>
            {
                m_List.Remove(dialog);
            };
            dialog.Remove();
        }
    }

    // ---------------------------------------------------------------------------
    public void Add(UIDialog _Dialog)
    {
        // Duplicates are ignored, so each dialog is listed once.
        if (!m_List.Contains(_Dialog))
        {
            m_List.Add(_Dialog);
        }
    }

    // ---------------------------------------------------------------------------
    public void Remove(UIDialog _Dialog)
    {
        if (m_List.Contains(_Dialog))
        {
            m_List.Remove(_Dialog);
        }
    }

    // ---------------------------------------------------------------------------
    public void Show()
    {
        if (m_Visible)
        {
            return;
        }

        // Cancels a pending HideCouroutine, so Hide followed by Show within 0.5 s leaves the
        // dialogs shown. Any other coroutine on this component is stopped as well.
        StopAllCoroutines();
        m_Visible = true;
        // Iterating over a copy keeps the loop valid even if Show calls add or remove dialogs.
        List<UIDialog> ListCopy = new List<UIDialog>(m_List);
        foreach (UIDialog item in ListCopy)
        {
            if (item.IsNotNULL())
            {
                item.Show();
            }
        }
    }

    // ---------------------------------------------------------------------------
    public void Hide()
    {
        if (!m_Visible)
        {
            return;
        }

        m_Visible = false;
        // The flag changes now, so StartResolver already blocks HideIfInvisible dialogs during the
        // delay.
        StartCoroutine(HideCouroutine());
    }

    // ---------------------------------------------------------------------------
    public bool ResolveForStart(UIDialog.BehaviourType _Type)
    {
        if (OnStartResolver != null)
        {
            return OnStartResolver(_Type);
        }

        // With no resolver set, dialogs may start.
        return true;
    }

    // ---------------------------------------------------------------------------
    public bool ResolveForHide(UIDialog.BehaviourType _Type)
    {
        if (OnHideResolver != null)
        {
            return OnHideResolver(_Type);
        }

        // With no resolver set, dialogs are not hidden.
        return false;
    }

    // ---------------------------------------------------------------------------
    IEnumerator HideCouroutine()
    {
        yield return new WaitForSeconds(0.5f);
        // The list is copied after the wait, so dialogs added during the delay are hidden as well.
        List<UIDialog> ListCopy = new List<UIDialog>(m_List);
        foreach (UIDialog item in ListCopy)
        {
            if (item.IsNotNULL())
            {
                item.Hide();
            }
        }
    }
}
