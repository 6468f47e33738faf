/*
 * Completes source with the script's returned value as a string, or null.
 */
namespace Android
{
    partial class JavascriptResult
    {
        public void OnReceiveValue(Java.Lang.Object value)
        {
            source.TrySetResult(value?.ToString());
        }
    }
}
