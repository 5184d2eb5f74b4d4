/*
 * Serves as the base for lobby views that list tables. On creation it registers with the lobby
 * controller's collection and display lists, and it unregisters on destroy. UpdateTableView starts
 * a new request ID and passes the list to the subclass's CreateTables. GetTableItem lets
 * subclasses reuse rows from an earlier request, matched by VIP flag and game ID and optionally by
 * table ID.
 */
using System.Collections.Generic;
using UnityEngine;

using P31;

public abstract class UITableCollection : UINode, IUITableCollection, IUITableDisplay {
  protected virtual UILobbyController Controller { get; set; }
  protected UIDraggable TablesView { get; set; }
  protected long RequestID { get; private set; }

  public abstract bool ShowFriends { get; set; }

  public virtual void Create ( Rect _Rect, UILobbyController _Controller ) {
    base.Create(_Rect);
    this.Controller = _Controller;
    this.Controller.TableCollections.Add(this);
    this.Controller.TableDisplays.Add(this);
  }

  public void UpdateTableView ( TableInfo[] _Tables ) {
    if ( this.IsNULL() || this.gameObject == null ) {
      return;
    }
    // Rows stamped with the newest ID count as current; rows with older IDs are candidates for
    // reuse.
    this.RequestID++;
    this.RemoveLoader();
    // A null list is treated as empty.
    this.CreateTables(new List<TableInfo>(_Tables ?? new TableInfo[0]));
  }

  public virtual void SelectTable ( TableInfo _Table ) {
    if ( this.TablesView.IsNotNULL() && this.TablesView.Movable.IsNotNULL()) {
      List<UINode> childs = this.TablesView.Movable.GetChilds();
      foreach ( UINode node in childs ) {
        UITableItem row = node as UITableItem;
        // Hidden rows are skipped, so only shown rows can be recentered.
        if ( !row.IsActiveSelf ) {
          continue;
        }// End if.
        if ( _Table.ID == row.TableInfo.ID ) {
          this.TablesView.Recenter(row);
          break;
        }// End if.
      } // End foreach.
    } // End if.
    else {
      Print.LogWarning("TablesView.Movable is null!");
    }// End else.
  }

  protected override void DoDestroy () {
    this.Controller.TableCollections.Remove(this);
    this.Controller.TableDisplays.Remove(this);

    base.DoDestroy();
  }

  public abstract void CreateLoader ();
  protected abstract void RemoveLoader ();

  protected abstract void CreateTables ( List<TableInfo> _Tables );

  protected UITableItem GetTableItem ( long _RequestID, TableInfo _Table, bool _CheckID ) {
    foreach ( UINode node in this.TablesView.Movable.GetChilds() ) {
      if ( node is UITableItem ) {
        UITableItem row = node as UITableItem;
        // Rows already stamped with this request are excluded, so one row cannot be claimed by two
        // tables in the same update.
        if ( row.IsNotNULL() && row.RequestID != _RequestID && row.TableInfo != null && row.TableInfo.IsVip == _Table.IsVip && row.TableInfo.GameID == _Table.GameID ) {
          if ( !_CheckID || row.TableInfo.ID == _Table.ID ) {
            return row;
          }
        }
      }
    }

    return null;
  }
}
