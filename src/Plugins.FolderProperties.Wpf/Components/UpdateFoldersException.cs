/*
 * Exception that carries the folder whose update failed, so handlers can report which folder
 * caused it.
 */
using System;
using DXP;

namespace Plugins.FolderProperties.Wpf.Components
{
    public class UpdateFoldersException : Exception
    {
        public IULB_Folder Folder { get; }

        public UpdateFoldersException(IULB_Folder folder, string message) : base(message)
        {
            Folder = folder;
        }
    }
}
