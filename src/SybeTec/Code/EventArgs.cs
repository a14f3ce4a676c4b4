/*
 * Plain payload classes: one holds any object, the other an error message.
 */
namespace SybeTec.Code
{
    public class SynchDataSuccessEventArgs
    {
        public object data;
    }

    public class SynchDataErrorEventArgs
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string Error = string.Empty;
    }
}
