/*
 * Reads database names from the master sysdatabases view, which is flagged IsView and
 * IsNotDefinition, and shows each row by its Name through DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Master
{
    [Table(Name = "master.dbo.sysdatabases", IsView = true, IsNotDefinition = true)]
    public class SysDatabasesVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "name", Header = "Name")]
        public string Name { get; set; }

        public override string DefaultText => Name;
    }
}
