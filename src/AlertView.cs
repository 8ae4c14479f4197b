/*
 * Shows a native Android alert dialog by calling a static method on a Java plugin class, and sends
 * the tapped button's index back to an optional C# delegate through a proxy that implements the
 * plugin's Java listener interface.
 */
using UnityEngine;

public class AlertView 
{
	// Show the alert view
	public static void ShowAlert(string title, string message, string okButton, string cancelButton, AlertViewDelegate callback = null)
	{
        AndroidJavaClass alertClass = new AndroidJavaClass("com.lormevo.talmenix.plugins.PluginAlertDialog");
        alertClass.CallStatic("showAlertDialog", new object[] { title, message, okButton, cancelButton, new OnClickListener(callback) });

    }
    public delegate void AlertViewDelegate(int buttonIndex);
    class OnClickListener : AndroidJavaProxy
    {
        AlertViewDelegate alertViewDelegate;
        public OnClickListener(AlertViewDelegate alertViewDelegate) : base("com.lormevo.talmenix.plugins.PluginAlertDialog$OnClickListener")
        {
            this.alertViewDelegate = alertViewDelegate;
        }

        /// <summary>
        /// Called from Java when a button is tapped; with no delegate, the tap is ignored.
        /// </summary>
        public void onClick(int buttonIndex)
        {
            if (this.alertViewDelegate != null)
            {
                this.alertViewDelegate(buttonIndex);
            }
        }
    }
}
