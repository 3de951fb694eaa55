/*
 * Stores a menu in the caller's dictionary by key and in the static MenusPorNivel by level,
 * keeping whichever entry arrives first.
 */
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Sistema;
using System.Collections.Generic;

namespace PelnoDex.Core
{
    public static partial class Repository
    {
        public static void AddMenu(this Dictionary<double, MenuVO> menuDictionary, double key, MenuVO value)
        {
            ((ManagedEntity)value).MakeLoaded();
            // Skipping existing keys stops Add throwing on duplicates.
            if (!menuDictionary.ContainsKey(key))
            {
                menuDictionary.Add(key, value);
            }

            if (!MenusPorNivel.ContainsKey(value.Nivel))
            {
                MenusPorNivel.Add(value.Nivel, value);
            }
        }
    }
}
