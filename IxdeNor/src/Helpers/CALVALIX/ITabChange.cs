/*
 * Lets an implementer approve or refuse a switch to the tab at a given index, asynchronously.
 */
using System.Threading.Tasks;

namespace IxdeNor.Helpers.CALVALIX
{
    public interface ITabChange
    {
        Task<bool> CanChangeToTab(int index);
    }
}
