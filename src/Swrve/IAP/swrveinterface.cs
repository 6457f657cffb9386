using UnityEngine;
using System.Collections.Generic;
using Swrve.Messaging;

namespace Swrve.IAP
{
    public interface IapReceipt
    {
        /// <summary>
        /// The receipt is handed over as a Base64 string rather than raw bytes.
        /// </summary>
        string GetBase64EncodedReceipt();
    }
}

namespace Swrve.Device
{
	public interface ICarrierInfo
	{
		string GetName();
		string GetIsoCountryCode();
		string GetCarrierCode();
	}
}

namespace Swrve
{
    public interface ISwrvePushNotificationListener
    {
        void OnNotificationReceived(Dictionary<string, object> notificationJson);

        void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
    }
}

namespace Swrve.Helpers
{
    /// <summary>
    /// NoError is the first member, so it is this enum's default value.
    /// </summary>
    public enum WwwDeducedError
    {
        NoError,
        NetworkError,
        ApplicationErrorHeader,
        ApplicationErrorBody
    }
}

namespace Swrve.Messaging
{
    public interface ISwrveMessageListener
    {
        void OnShow(SwrveMessageFormat format);

        /// <summary>
        /// Called whenever a method in SwrveSDK is called so that you can do something custom with the message
        /// before it is displayed.
        /// </summary>
        /// <param name="format">The message format about to be displayed..</param>
        void OnShowing(SwrveMessageFormat format);

        /// <summary>
        /// Called when a message has been dismissed.
        /// </summary>
        /// <param name="format">The message format about to be dismissed..</param>
        void OnDismiss(SwrveMessageFormat format);
    }

    public interface ISwrveCustomButtonListener
    {
        void OnAction(string customAction);
    }

    public enum SwrveActionType
    {
        /// <summary>
        /// Install is pinned to 0, so Dismiss is 1 and Custom is 2; reordering the members changes
        /// these values.
        /// </summary>
        Install = 0,
        Dismiss,
        Custom
    }

    public interface ISwrveInstallButtonListener
    {
        /// <summary>
        /// Unlike the custom button listener, this returns a bool to its caller.
        /// </summary>
        bool OnAction(string gameAppStoreUrl);
    }

    public enum SwrveOrientation
    {
        /// <summary>
        /// Portrait is 0 and so the default; Landscape is 1 and Both is 2.
        /// </summary>
        Portrait = 0,
        Landscape,
        Both
    }

    public interface ISwrveTriggeredMessageListener
    {
        /**
         * Called when a message matching an event has been triggered.
         *
         * If there is an in-app message already being displayed, the dismiss method will be called to
         * allow the currently displaying message to dismiss itself. The new message is ignored.
         */
        void OnMessageTriggered(SwrveMessage message);

        /**
         * Forces the message currently being displayed to be dimissed.
         *
         */
        void DismissCurrentMessage();
    }
}
