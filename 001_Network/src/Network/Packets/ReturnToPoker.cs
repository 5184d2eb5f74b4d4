/*
 * Builds a restore request with no fields; on success the response is read dynamically into table
 * info, board info and its sitOut value, which must convert to bool for _Success.
 */
using System;

namespace Network.Packets
{
    public class ReturnToPoker : Packet
    {
        public ReturnToPoker(Action<TableInfo, BoardInfo, bool> _Success, Action<string> _Failed)
            : base(Network.PacketType.RESTORE,
                    delegate(object _Obj) {
                        if (_Success != null)
                            _Success(GetTableInfo((dynamic)_Obj), GetBoardInfo((dynamic)_Obj), ((dynamic)_Obj).sitOut);
                    },
                    delegate {
                        if (_Failed != null)
                            _Failed(ErrorMSG);
                    }
            )
        {
        }
    }

}
