/*
 * Declares an EntryCell subtype that adds no members of its own.
 */
namespace ValroNix.Core.Controls
{
    using Xamarin.Forms;
    
    public class EntryCellWithKeyboard : EntryCell 
    {
    }  
}
