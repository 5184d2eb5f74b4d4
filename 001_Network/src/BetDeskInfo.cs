/*
 * Bakes a table's bet-limit sign into a static texture. Init records the table category and calls
 * InitBetMap, which instantiates the serialized camera prefab and finds its camera and text
 * objects by child name. It fills the three titles with localized text and lets the subclass's
 * AdjustBetLabels set the bet labels. The composition is then rendered once into a 256x256
 * texture, copied into a Texture2D on the Desk_Info child's material, and destroyed, so text
 * changes made after Init no longer show on the desk.
 */
using System;
using UnityEngine;

public abstract class BetDeskInfo : MonoBehaviour
{
    protected abstract void AdjustBetLabels();

    GameObject m_MinBetLabel;
    GameObject m_MaxBetLabel;
    GameObject m_MinBetTitle;
    GameObject m_MaxBetTitle;
    GameObject m_DeskTitle;
    GameObject m_Desk;

    [SerializeField]
    GameObject m_CameraPrefab; //render camera which renders text to texture
    GameObject m_Composition;
    GameObject m_Objects;
    Camera m_Camera;
    protected int m_MinLabelInitLength;
    protected int m_MaxLabelInitLength;
    protected Category m_TableCategory;  // Initialized in Init
    protected TextMesh m_MinBetText;
    protected TextMesh m_MaxBetText;

    /// <summary>
    /// Must run before anything reads m_TableCategory; the desk texture is built only during this
    /// call.
    /// </summary>
    public virtual void Init(Category _tableCategory)
    {
        m_TableCategory = _tableCategory;
        InitBetMap();
    }

    private void InitBetMap()
    {
        m_Desk = transform.FindChild("Desk_Info").gameObject;

        //Create composition for texture 
        m_Composition = Instantiate(m_CameraPrefab) as GameObject;
        m_Camera = m_Composition.transform.FindChild("DeskInfoCamera").GetComponent<Camera>();
        m_Objects = m_Composition.transform.FindChild("DeskInfoObjects").gameObject;
        m_MinBetLabel = m_Objects.transform.FindChild("MinBetLabel").gameObject;
        m_MaxBetLabel = m_Objects.transform.FindChild("MaxBetLabel").gameObject;
        m_MaxBetTitle = m_Objects.transform.FindChild("MaxBetTitle").gameObject;
        m_MinBetTitle = m_Objects.transform.FindChild("MinBetTitle").gameObject;
        m_DeskTitle = m_Objects.transform.FindChild("BetsTitle").gameObject;
        m_MinBetText = m_MinBetLabel.GetComponent("TextMesh") as TextMesh;
        m_MaxBetText = m_MaxBetLabel.GetComponent("TextMesh") as TextMesh;

        // Lengths of the prefab's placeholder bet texts, taken before any text is set, kept for
        // subclasses.
        m_MinLabelInitLength = m_MinBetText.text.Length;
        m_MaxLabelInitLength = m_MaxBetText.text.Length;

        // Both text steps must come before Render, since the texture captures only what the text
        // meshes hold at that moment.
        SetText();
        AdjustBetLabels();

        if (!m_Composition.activeSelf)
            m_Composition.SetActive(true);

        RenderTexture tex = new RenderTexture(256, 256, 0);
        m_Camera.enabled = true;
        m_Camera.targetTexture = tex;
        m_Camera.targetTexture.useMipMap = false;
        m_Camera.targetTexture.anisoLevel = 0;
        m_Camera.Render();

        Texture2D mScreenShot = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        // ReadPixels copies from the active render texture, so tex is made active first and
        // cleared afterwards.
        RenderTexture.active = tex;
        mScreenShot.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
        mScreenShot.Apply();

        RenderTexture.active = null;
        m_Desk.renderer.material.mainTexture = mScreenShot;
        // Only the copied Texture2D survives on the desk material; the composition itself is
        // destroyed at once.
        DestroyImmediate(m_Composition);
        Resources.UnloadUnusedAssets();
    }

    private void SetText()
    {
        RenderText(m_DeskTitle.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_TITLE"));
        RenderText(m_MinBetTitle.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MIN"));
        RenderText(m_MaxBetTitle.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MAX"));
    }

    private void RenderText(TextMesh _TextMesh, string _StringToRender)
    {
        // Every colon is stripped and exactly one appended, so "Min:" and "Min" both end up as
        // "Min:", whatever the localized string holds.
        _StringToRender = _StringToRender.Replace(":", string.Empty);
        string StringFromDB = _StringToRender;
        var uiString = new UIString(StringFromDB);
        string text = uiString.CombineSymbols().ToString();
        _TextMesh.text = text + ":";
    }
}
