/*
 * Maps table TbCad_Operador to an entity with a key, Nome, Senha and three references, to
 * VendedorVO, FinanceiroRegistradoraVO and FinanceiroTesourariaVO, each read through its own
 * foreign-key column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "TbCad_Operador", Description = "Operadores")]
    public class OperadorVO : PdvEntity
    {
        /// <summary>
        /// Unlike several other entities here, Id is a non-nullable double and reads 0 when unset.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cOperador", Header = "Código")]
        public double Id { get; set; }

        [Column(Name = "Nome", Header = "Nome", Length = 60, IsNullable = true)]
        public string Nome { get; set; }

        [Column(Name = "Senha", Header = "Senha", Length = 100, IsNullable = true)]
        public string Senha { get; set; }

        /// <summary>
        /// Each reference is marked nullable with Lazy = false; cVendedor is the same column name
        /// that VendedorVO uses as its key.
        /// </summary>
        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", Header = "Registradora", IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [BelongsTo(Name = "cTesouraria", ForeignKey = "cTesouraria", Header = "Tesouraria", IsNullable = true, Lazy = false)]
        public FinanceiroTesourariaVO Tesouraria { get; set; }

        public override string DefaultText
            => Nome ?? base.DefaultText;
    }
}
