/*
 * Connect reports failure at once through the static TapJoyConnected event, and ActionCompleted
 * does nothing, so handlers must subscribe before calling Connect.
 */
namespace TapjoyConnectWindowsPhone
{
    public class ConnectAPI
    {
        public delegate void TapjoyConnected(bool _Succeded, string _ErrorMessage);
        public static event TapjoyConnected TapJoyConnected;

        public static void Connect(string _Key, string _Secret)
        {
            // Raised synchronously with a fixed message; the key and secret are ignored.
            OnTapJoyConnected(false, "This is stub library.");
        }
        public static void ActionCompleted(string _PPE)
        {
        
        }
        protected static void OnTapJoyConnected(bool _Succeded, string _ErrorMessage){
            // A local copy keeps the null check and the call on the same delegate.
            TapjoyConnected handler = TapJoyConnected;
            if (handler != null)
            {
                handler(_Succeded, _ErrorMessage);
            }
        }
    }

}
