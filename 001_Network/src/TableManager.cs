/*
 * Routes table commands (play, create, observe, play now, leave, info requests) to the TableLoader
 * component registered for the table's GameID. It also finds open Table views among
 * MultiviewManager's views. Awake builds the GameID-to-loader map from TableLoader components on
 * this GameObject, so loaders attached later are never registered. Play, Create and Observe fall
 * back to Account.instance.GotoExternalApp when no loader matches, while the other commands only
 * log. Play and Observe first switch to an already open view of the same table ID instead of
 * loading it again. The static instance is set in Awake and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network;

[AddComponentMenu("Scripts/Managers/TableManager")]
public class TableManager : MonoBehaviour
{
    public static TableManager instance;

    public static TableInfo LastTable { get; set; }

    /// <summary>
    /// Holds one loader per SupportGameID. Lookups for an unregistered id yield null, which callers
    /// treat as an unsupported game.
    /// </summary>
    Dictionary<GameID, TableLoader> m_Loaders = new Dictionary<GameID, TableLoader>();

    #region MonoBehaviour

    void Awake()
    {
        instance = this;

        // GetComponents only returns loaders attached to this same GameObject.
        TableLoader[] _Loaders = GetComponents<TableLoader>();
        foreach (TableLoader Loader in _Loaders)
        {
            // Loaders reporting GameID.INVALID are never registered and only produce a warning.
            if (Loader.SupportGameID != GameID.INVALID)
            {
                // On duplicate ids the first loader returned by GetComponents is kept and later
                // ones are ignored.
                if (!m_Loaders.ContainsKey(Loader.SupportGameID))
                {
                    m_Loaders.Add(Loader.SupportGameID, Loader);
                }
                else
                {
                    Print.LogWarning("Duplicate table loaders with ID " + Loader.SupportGameID);
                }
            }
            else
            {
                Print.LogWarning("Attached unsupported table loader with type " + Loader.GetType().ToString());
            }
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    #endregion

    #region Simple Commands

    public void Play(TableInfo _Table, Action _Return, bool _ChipsDialog = true)
    {
        // Matches an open view whose session table has the same ID. If one is found, the multiview
        // switches to its slot and no loader is called.
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        TableLoader loader = GetLoaderByGameID(_Table.GameID);
        if (loader != null)
        {
            loader.Play(_Table, _Return, _ChipsDialog, false);
        }
        else
        {
            // No loader for this game, so the table is handed to Account for an external app.
            Account.instance.GotoExternalApp(_Table);
        }
    }

    /// <summary>
    /// Follows the same flow as the other Play overload but passes _Place through to the loader.
    /// </summary>
    public void Play(TableInfo _Table, int _Place, Action _Return, bool _ChipsDialog = true)
    {
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.Play(_Table, _Place, _Return, _ChipsDialog, false);
        }
        else
        {
            Account.instance.GotoExternalApp(_Table);
        }
    }

    public void Create(TableInfo _Table, Action _Return)
    {
        // Create never checks for an open view; it always goes to the loader or the external app.
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.Create(_Table, _Return);
        }
        else
        {
            Account.instance.GotoExternalApp(_Table);
        }
    }

    public void Observe(TableInfo _Table, Action _Return, bool _RequestTableInfo = false)
    {
        if (SwitchToTableViewIfAvaliable(table => table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID))
        {
            return;
        }

        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            if (_RequestTableInfo)
            {
                // Fetches fresh table info first and observes with that result. The failure
                // callback discards the error, so a failed request ends with no observe and no
                // log.
                Loader.RequestInfo(_Table, _NewTableInfo => { Loader.Observe(_NewTableInfo, _Return); }, obj => { });
            }
            else
            {
                Loader.Observe(_Table, _Return);
            }
        }
        else
        {
            Account.instance.GotoExternalApp(_Table);
        }
    }

    public void PlayNow(Action _Return, bool _SwitchToTableIfAvaiale = true)
    {
        // Reusing an open table needs both the flag and Account's EnableMultiview. The first view
        // with a session that is neither a tutorial nor a tournament is chosen.
        if (_SwitchToTableIfAvaiale && Account.instance.EnableMultiview)
        {
            if (SwitchToTableViewIfAvaliable(table => !table.IsTutorial && table.Session != null && !table.Session.Tournament))
            {
                return;
            }
        }

        // Play now uses the configured AppConfig.GAME_ID loader, since there is no table to take a
        // GameID from.
        TableLoader loader = GetLoaderByGameID(AppConfig.GAME_ID);
        if (loader != null)
        {
            loader.PlayNow(_Return);
        }
        else
        {
            Print.LogError("Unsupported play now command for game " + AppConfig.GAME_ID);
        }
    }

    public void StopLoadingTable()
    {
        // StopAllCoroutines stops the coroutines started on each registered loader behaviour,
        // halting any loading that runs as a coroutine there.
        foreach (KeyValuePair<GameID, TableLoader> _Pair in m_Loaders)
        {
            if (_Pair.Value != null)
            {
                _Pair.Value.StopAllCoroutines();
            }
        }
    }

    public void StopAllPlayingTables()
    {
        foreach (MultiviewSlot slot in Enum.GetValues(typeof(MultiviewSlot)))
        {
            if (slot == MultiviewSlot.PROMO)
            {
                continue;
            }

            // The as-cast yields null for empty slots and non-table views, which IsNotNULL then
            // filters out. Tutorial tables are left open.
            Table table = MultiviewManager.instance.GetViewInSlot(slot) as Table;
            if (slot != MultiviewSlot.PROMO && table.IsNotNULL() &&
                !table.IsTutorial)
            {
                table.QuitToMenu(false, false, "DIALOG_LEAVE_TABLE_TITLE", "DIALOG_LEAVE_TABLE_TEXT", null);
            }
        }
    }

    public bool HasPlayingTables()
    {
        foreach (MultiviewSlot Slot in Enum.GetValues(typeof(MultiviewSlot)))
        {
            // Returns true at the first non-PROMO slot that holds a non-tutorial Table.
            if (Slot != MultiviewSlot.PROMO && MultiviewManager.instance.GetViewInSlot(Slot) is Table &&
                !(MultiviewManager.instance.GetViewInSlot(Slot) as Table).IsTutorial)
            {
                return true;
            }
        }

        return false;
    }

    public IEnumerable<Table> GetPlayingTables()
    {
        // Excludes only tables that are tutorials and also have a session, so a tutorial with no
        // session is still returned.
        return instance.GetTableViews(Table => !(Table.IsTutorial && Table.Session != null));
    }

    public bool HasTableView(TableInfo _Table = null)
    {
        // A null _Table matches any open table view, so HasTableView() asks whether any table view
        // exists.
        return GetTableView(table => _Table == null || (table.Session != null && table.Session.Table != null && table.Session.Table.ID == _Table.ID)).IsNotNULL();
    }


    public void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
    {
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.RequestInfo(_Table, _Success, _Failed);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    public bool SwitchViewToAnyPlayingTable()
    {
        // Switches to the first view whose session has a table, in MultiviewManager.Views order.
        return SwitchToTableViewIfAvaliable(info => info.Session != null && info.Session.Table != null);
    }

    public bool SwitchToTableViewIfAvaliable(Predicate<Table> _Predicate)
    {
        Table newView = GetTableView(_Predicate);
        // On a match the multiview switches to that view's slot and true is returned. With no
        // match nothing changes and the result is false.
        if (newView.IsNotNULL())
        {
            MultiviewManager.instance.SwitchToView(newView.Slot);
            return true;
        }

        return false;
    }

    public void PlayAnyTable()
    {
        if (!SwitchViewToAnyPlayingTable())
        {
            // Runs only when no table view has a session table. The return callback opens the main
            // menu.
            PlayNow(
                () =>
                {
                    MenuMain.Instantiate();
                }, true);
        }
    }

    public void Leave(TableInfo _Table, Action _Success)
    {
        TableLoader Loader = GetLoaderByGameID(_Table.GameID);
        if (Loader != null)
        {
            Loader.Leave(_Table, _Success);
        }
        else
        {
            Print.LogError("Unsupported request info command for game " + _Table.GameID);
        }
    }

    public bool IsSupport(TableInfo _Table)
    {
        return GetLoaderByGameID(_Table.GameID) != null;
    }

    /// <summary>
    /// Collects every Table among MultiviewManager.Views in their order. Views for which IsNULL is
    /// true are skipped before the predicate, so the predicate never sees them. No match gives an
    /// empty list, not null.
    /// </summary>
    public IEnumerable<Table> GetTableViews(Predicate<Table> _Predicate)
    {
        var tables = new List<Table>();
        foreach (Table tableInSlot in MultiviewManager.instance.Views.OfType<Table>())
        {
            if (tableInSlot.IsNULL() || !_Predicate(tableInSlot))
            {
                continue;
            }

            tables.Add(tableInSlot);
        }

        return tables;
    }

    public Table GetTableView(Predicate<Table> _Predicate)
    {
        // Same filtering as GetTableViews, but it returns the first match or null.
        foreach (Table tableInSlot in MultiviewManager.instance.Views.OfType<Table>())
        {
            if (tableInSlot.IsNULL() || !_Predicate(tableInSlot))
            {
                continue;
            }

            return tableInSlot;
        }

        return null;
    }
    #endregion

    #region Checked Commands

    private TableLoader GetLoaderByGameID(GameID _ID)
    {
        TableLoader loader = null;
        // TryGetValue leaves loader null on a miss, which is the "unsupported game" signal every
        // command checks.
        m_Loaders.TryGetValue(_ID, out loader);
        return loader;
    }

    #endregion
}
