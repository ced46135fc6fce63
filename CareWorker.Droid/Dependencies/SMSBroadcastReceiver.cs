/*
 * Logs what the SMS Retriever reports: the broadcast that carries a retrieved message or a
 * timeout, and the completion of the task that started the retriever.
 */
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.Phone;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.Util;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>
    /// Hears the SMS Retriever: OnComplete when the retriever has started, OnReceive with the
    /// message. Nothing in the shared code reads the message, so it is only logged.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { SmsRetriever.SmsRetrievedAction })]
    public class SMSBroadcastReceiver : BroadcastReceiver, IOnCompleteListener
    {
        const string Tag = "SMSBroadcastReceiver";

        public override void OnReceive(Context context, Intent intent)
        {
            // A null intent, or a broadcast with any other action, is logged and ignored.
            if (intent?.Action != SmsRetriever.SmsRetrievedAction)
            {
                Log.Debug(Tag, "Broadcast " + intent?.Action);
                return;
            }
            var extras = intent.Extras;
            var status = extras?.Get(SmsRetriever.ExtraStatus) as Statuses;
            // A missing status, or any code other than success and timeout, falls through without
            // a log line.
            switch (status?.StatusCode)
            {
                case CommonStatusCodes.Success:
                    Log.Debug(Tag, "SMS retrieved: " + extras.GetString(SmsRetriever.ExtraSmsMessage));
                    break;
                case CommonStatusCodes.Timeout:
                    Log.Debug(Tag, "SMS retriever timed out");
                    break;
            }
        }

        public void OnComplete(Task task)
        {
            // Runs when the start task finishes. On failure it logs the exception message, or
            // nothing after the colon when there is none.
            Log.Debug(Tag, task.IsSuccessful ? "SMS retriever started" : "SMS retriever did not start: " + task.Exception?.Message);
        }
    }
}
