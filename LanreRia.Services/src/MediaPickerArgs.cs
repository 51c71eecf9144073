/*
 * Event arguments carrying a MediaFile, set once in the constructor and read-only afterwards.
 */
namespace LanreRia.Services
{
    using Models;
    using System;

    public class MediaPickerArgs : EventArgs
    {
        public MediaPickerArgs(MediaFile mf)
        {
            MediaFile = mf;
        }

        public MediaFile MediaFile { get; private set; }
    }
}
