/*
 * Maps a database view of clients' custom interest. The view is defined by the SQL resource named
 * in the Table attribute, and it exposes the operation, the client, a percentage and a blocked
 * flag.
 */
#region Using Directive

using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Operacao.Generic;

#endregion

namespace PelnoDex.Domain.Entities.Operacao.Cliente
{
    [Table(Name = "VwOpr_ClienteJurosPersonalizado", Description = "View de Juros Personalizado de Clientes", IsView = true, Resource = "View.VwOpr_ClienteJurosPersonalizado.sql")]
    public class ClienteJurosPersonalizadoVW : PelnoDexEntity
    {
        /// <summary>
        /// The relation name differs from the foreign key column cOperacao it joins on. Neither
        /// link here sets IsNullable.
        /// </summary>
        [BelongsTo(Name = "cOperacaoClienteJurosPersonalizado", ForeignKey = "cOperacao", Description = "Código da Juros Personalizado"), CompositeKeyPart]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente")]
        public ClienteVW Cliente { get; set; }

        /// <summary>
        /// Scale is 2 here against 5 on ClienteJurosPersonalizadoVO, so this view declares
        /// percentages with two decimal places.
        /// </summary>
        [Column(Name = "Percentual", Header = "Percentual", Description = "Percentual do Juros Personalizado", Precision = 15, Scale = 2, Default = 0)]
        public decimal Percentual { get; set; }

        [Column(Name = "Bloqueado", Header = "Bloqueado", Description = "Bloqueado", Default = false)]
        public bool Bloqueado { get; set; }
    }
}
