/*
 * An Entry subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace ValroNix.Core.Controls
{
	public class DoneEntry : Entry
	{
		public DoneEntry()
		{
		}	
	}
}
