/*
 * Picker subclass with no members of its own and an empty constructor.
 */
using Xamarin.Forms;

namespace SelmeLio
{
    public class MyPicker : Picker
    {
        public MyPicker()
        {
        }
    }
}
