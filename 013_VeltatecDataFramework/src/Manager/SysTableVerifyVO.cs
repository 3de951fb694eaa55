/*
 * Entity mapped to table TbSys_Verify. It pairs a table name of up to 300 characters, which is its
 * composite key part, with a 32-character MD5Hash column, the length of a hex MD5 digest.
 */
namespace Veltatec.Data.Framework.Manager
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Cfg;

    [Table(Name="TbSys_Verify", Description="Tabela de Verificação de Tabelas", IsNotDefinition = true)]
    public class SysTableVerifyVO : ManagedEntity
    {
        public SysTableVerifyVO()
            : base()
        {
        }

        public SysTableVerifyVO(Configuration configuration)
            : base(configuration)
        {
        }

        [Column(Name="TableName", Length=300), CompositeKeyPart]
        public string TableName
        {
            get;
            set;
        }

        [Column(Name="MD5Hash", Length=32)]
        public string MD5Hash
        {
            get;
            set;
        }
    }
}
