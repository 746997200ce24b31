/*
 * Holds static session state for metrics reporting: a session id, a user id, and the game name and
 * version. RegisterSession stores the game name and version, then hands the user's email to
 * GetUserID.
 */
using System;
using System.ComponentModel;

namespace Reactor
{
    namespace Managers
    {
        public static class ARMMetrics
        {
            public static Int32 SessionID;
            public static Int32 UserID;
            
            static string GameName;
            static string Version;
                    
            public static void GetUserID()
            {
                // Forwards a fixed built-in email to the one-argument overload.
                GetUserID("player@mail.example");
            }
            public static void GetUserID(string Email)
            {
            }
            /// <summary>
            /// The game name and version are stored before GetUserID runs, so both fields are
            /// already set during that call.
            /// </summary>
            public static void RegisterSession(string UserEmail, string _GameName, string _Version)
            {
              
                GameName = _GameName;
                Version = _Version;
                GetUserID(UserEmail);
            }
            static void RegisterSession()
            {
            }

            public static void Close()
            {
            }

            static void SessionEnded(object sender, AsyncCompletedEventArgs args)
            {
            }
    
        }
        
    }
}
