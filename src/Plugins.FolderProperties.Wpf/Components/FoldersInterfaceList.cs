/*
 * Declares an InterfaceList subtype with an empty parameterless constructor.
 */
using DXP;

namespace Plugins.FolderProperties.Wpf.Components
{
    public class FoldersInterfaceList : InterfaceList
    {
        public FoldersInterfaceList()
        {
        }
    }
}
