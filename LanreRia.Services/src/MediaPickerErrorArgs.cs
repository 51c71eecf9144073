/*
 * Event arguments carrying an exception, set once in the constructor and read-only afterwards.
 */
namespace LanreRia.Services
{
    using System;

    public class MediaPickerErrorArgs : EventArgs
    {
        public MediaPickerErrorArgs(Exception ex)
        {
            Error = ex;
        }

        public Exception Error { get; private set; }
    }
}
