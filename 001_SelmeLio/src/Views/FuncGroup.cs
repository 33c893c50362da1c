/*
 * Holds a list of OutJson items under a name that is set once, at construction.
 */
using System.Collections.Generic;
using SelmeLio.Models;

namespace SelmeLio.Views
{
    public class FuncGroup : List<OutJson>
    {
        public string Name { get; private set; }
        public FuncGroup(string name,List<OutJson> items) : base(items)
        {
            Name = name;
        }
    }
}
