/*
 * Holds per-code ICMS situation parameters, keyed by a string code, with one flag on whether ICMS
 * sharing applies. EfdCstIcmsVO links to these rows.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    [Table("TbCad_EFD_CST_ICMS_Parametros", Description = "Tabela de Cadastro de Parâmetos de CST ICMS")]
    public class EfdCstIcmsParametrosVO : PelnoDexEntity
    {

        #region [ Propriedades Pesquisa ]
        /// <summary>
        /// String key part, so the code is stored as text and any leading zeros are kept.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cCstIcmsParametros", Header = "Código", Description = "Código da CST ICMS")]
        public virtual string Id
        {
            get; set;
        }

        /// <summary>
        /// The column default is true, while a new in-memory instance starts as false until set.
        /// </summary>
        [Column(Name = "IsEfetuaPartilhaIcms", Header = "Efetua Partilha ICMS?", Description = "Efetua Partilha ICMS?", Default = true)]
        public virtual bool IsEfetuaPartilhaIcms { get; set; }

        #endregion

        #region [ Propriedades de Relacionamento 1:N ]
        #endregion

        #region Propriedades não mapeadas
        #endregion
    }
}
