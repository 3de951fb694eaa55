/*
 * Menu tree: each dictionary maps string keys to items that pair a menu item with a child
 * dictionary, and it holds its own Ext.Net Menu.
 */
using Ext.Net;

using System.Collections.Generic;

namespace PelnoDex.Web.Sistema
{
    internal class MenuDictionary : Dictionary<string, MenuDictionaryItem>
    {
        public Ext.Net.Menu Menu { get; set; }
    }

    internal class MenuDictionaryItem
    {
        public BaseMenuItem MenuItem { get; set; }
        public MenuDictionary MenuDictionary { get; set; }
    }
}
