/*
 * Records a price-formation snapshot in its own history table. It inherits every column of
 * FormacaoPrecoVO and adds its own incremental key, a timestamp, the user, optional links to a
 * price adjustment and a promotion, and a promotion flag. ExtendParent fills the inherited values
 * from an existing FormacaoPrecoVO by matching property names in the framework's type mappings.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Reflection;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class FormacaoPrecoHistoricoVO
    ///     
    /// </summary>
    [Table(Name = "TbCad_FormacaoPrecoHistorico", Description = "Tabela de Histórico de Formação de Preços")]
    public class FormacaoPrecoHistoricoVO : FormacaoPrecoVO
    {
        /// <summary>
        /// Código da Classe FormacaoPrecoHistorico
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cFormacaoPrecoHistorico", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Data e Hora do Registro
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Has the same name as FormacaoPrecoVO.ReajustePreco, so it hides that property. Code
        /// holding this object as FormacaoPrecoVO reaches the inherited one; code holding it as
        /// FormacaoPrecoHistoricoVO reaches this one.
        /// </summary>
        [BelongsTo(Name = "cReajustePreco", ForeignKey = "cReajustePreco", IsNullable = true)]
        public ReajustePrecoOperacaoVO ReajustePreco { get; set; }

        [BelongsTo(Name = "cPromocao", ForeignKey = "cPromocao", IsNullable = true)]
        public PromocaoVO Promocao { get; set; }

        [Column(Name = "IsPromocaoEncerrada", Header = "Alteração feita por promoção?", Default = false)]
        public bool IsPromocaoEncerrada { get; set; }


        public override string DefaultText => ProdutoEmbalagem.Descricao;

        public void ExtendParent(FormacaoPrecoVO parent)
        {
            Type parentType = parent.GetType();
            Type thisType = GetType();

            // Mappings are looked up by runtime type, so a FormacaoPrecoVW passed as parent uses
            // the view's mapping.
            var parentProperties = Configuration.Mappings[parentType].PropertyNameToProperty;
            var thisProperties = Configuration.Mappings[thisType].PropertyNameToProperty;


            foreach (var pair in thisProperties)
            {
                // Names missing from the parent's mapping are skipped and keep this object's
                // current value.
                if (parentProperties.ContainsKey(pair.Key))
                {
                    PropertyInfo parentProperty = parentProperties[pair.Key];
                    PropertyInfo thisProperty = pair.Value;

                    if (thisProperty.CanWrite)
                    {
                        // Reference values such as TabelaPreco are assigned as the same object, so
                        // the copy is shallow.
                        thisProperty.SetValue(this, parentProperty.GetValue(parent, null), null);
                    }
                }
            }
        }
    }

}
