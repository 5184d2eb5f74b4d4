using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads the table scene into its slot and reports progress from 0 to 1.
/// </summary>
public abstract class SceneTableLoader : TableLoader
{
    protected const float LOAD_TABLE_PROGRESS_MIN = 0f;
    /// <summary>
    /// Scene loading covers the first 70% of the progress bar and the table's own Init the
    /// remaining 30%.
    /// </summary>
    protected const float LOAD_TABLE_PROGRESS_LIMIT = 0.7f;

    protected void LoadTable(Session _Info)
    {
        UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
        // With multiview on the table takes a table slot (SD: where the lobby goes, beside a table in Mode2; HD: bottom), keeping the menus.
        MultiviewSlot slot = !Account.instance.EnableMultiview ? MultiviewSlot.TopLeft : AppConfig.IS_HD ? MultiviewSlot.Bottom : MenuLobby.GetSlot(MultiviewSlot.All);
        MultiviewManager.instance.DetachViewFromSlot(slot);
        // The slot is emptied and resources freed before the new scene starts loading.
        FreeResources();
        StartCoroutine(LoadAsync(slot, _Info));
    }

    protected IEnumerator LoadAsync(MultiviewSlot _Slot, Session _Info)
    {
        UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
        Print.Log("Start loading roulette scene");

        yield return StartCoroutine(AssetBundleManager.instance.CheckBundleCoroutine("Table.unity"));
        AssetBundle tableBundle = AssetBundleManager.instance.GetLocalBundle("Table.unity");
        // A null bundle means the scene is loaded from the build itself.
        if (tableBundle != null)
        {
            Print.Log("Downloaded bundle, loading it");
            tableBundle.LoadAll();
            Print.Log("Loaded bundle, loading scene");
        }
        else
        {
            Print.Log("Not using asset bundles for scene");
        }

        AsyncOperation asyncLoad = Application.LoadLevelAdditiveAsync("Table");
        while (!asyncLoad.isDone)
        {
            // For example, a load progress of 0.5 gives 0 + 0.7 * 0.5 = 0.35.
            UpdateProgress(LOAD_TABLE_PROGRESS_MIN + LOAD_TABLE_PROGRESS_LIMIT * asyncLoad.progress);
            yield return new WaitForEndOfFrame();
        }

        // The loaded scene's table is the one not in a slot yet (other tables may be open beside it).
        SceneTable scene = FindObjectsOfType(typeof(SceneTable)).Cast<SceneTable>().First(_Table => _Table.Slot == MultiviewSlot.All);
        scene.name = MenuUtils.CreateViewName(_Slot, scene.GetType());
        MultiviewManager.instance.AttachViewToSlot(_Slot, scene, false);
        MultiviewManager.instance.SwitchToView(_Slot);

        yield return StartCoroutine(scene.Init(_Info, (float _Progress) =>
        {
            // For example, an Init progress of 0.5 gives 0.7 + 0.3 * 0.5 = 0.85.
            UpdateProgress(LOAD_TABLE_PROGRESS_LIMIT + 0.3f * _Progress);
        }));

        UIDialogShop.Instantiate(null, ShopClassType.Gift, null, true);
        StatisticManager.LogTableJoined(_Info.Spectate);
        UpdateProgress(1f);
        UIBlurredLoader.DestroyInstance(null);
    }

    private void UpdateProgress(float _Progress)
    {
    }
}
