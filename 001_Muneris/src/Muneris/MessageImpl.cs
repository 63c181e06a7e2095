/*
 * Receives Muneris messages and turns their points into game credits through
 * MunerisBridge.DispatchCredits. It then raises OnMessageReceieved once per batch, even when the
 * batch is empty or gave no credit.
 */
namespace Muneris
{
    using System.Collections.ObjectModel;
    using UnityEngine;

    public class MessageImpl : MessageDelegate
    {

        public static event EmptyDelegate OnMessageReceieved;

        #region MessageDelegate Members

        /// <summary>
        /// Raises the received messages event.
        /// </summary>
        /// <param name="messages">Messages.</param>
        public void ReceivedMessages(ReadOnlyCollection<Message> messages)
        {
            Debug.Log("[Muneris] ReceivedMessage: " + messages.Count);

            for (int i = 0; i < messages.Count; i++)
            {
                
                // On iPhone every message counts; on other platforms, messages whose ID starts
                // with "TAPJOY_POINTS" are skipped, and zero or negative points are never
                // dispatched.
                if (Application.platform == RuntimePlatform.IPhonePlayer || !messages[i].GetID().StartsWith("TAPJOY_POINTS"))
                {
                    int points = messages[i].GetPoints();
                    if (points > 0)
                    {
                        global::MunerisBridge.DispatchCredits(points);
                    }
                }
            }

            if( OnMessageReceieved != null )
                OnMessageReceieved();
        }
        public delegate void EmptyDelegate();

        #endregion
    }
}
