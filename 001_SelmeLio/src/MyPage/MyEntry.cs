/*
 * Entry subclass with no members of its own and an empty constructor.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelmeLio
{
    public class MyEntry:Entry
    {
        public MyEntry()
        {
        }
    }
}
