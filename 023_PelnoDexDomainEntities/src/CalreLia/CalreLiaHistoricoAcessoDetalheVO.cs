/*
 * Records detail lines under an access-history entry. Each row has its own incremental key, a link
 * to its parent CalreLiaHistoricoAcessoVO, a timestamp, a method, a message and three counters.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.CalreLia
{
    [Table(Name = "TbInt_CalreLiaHistoricoAcessoDetalhe", Description = "Tabela de Detalhes de Históricos de Acessos da CalreLia")]
    public class CalreLiaHistoricoAcessoDetalheVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cCalreLiaHistoricoAcessoDetalhe")]
        public double? Id { get; set; }

        /// <summary>
        /// The parent link is also marked CompositeKeyPart, so a detail row's key includes its
        /// parent, reached through the cCalreLiaHistoricoAcesso foreign key.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cCalreLiaHistoricoAcesso", ForeignKey = "cCalreLiaHistoricoAcesso")]
        public CalreLiaHistoricoAcessoVO CalreLiaHistoricoAcesso { get; set; }

        [Column(Name = "Data", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? Data { get; set; }

        /// <summary>
        /// Enviados, Requisicoes and Retornados are non-nullable ints declared with Default = 0, so
        /// they can never hold null.
        /// </summary>
        [Column(Name = "Enviados", Default = 0)]
        public int Enviados { get; set; }

        [Column(Name = "Metodo", Length = 200, IsNullable = true)]
        public string Metodo { get; set; }

        [Column(Name = "Mensagem", Length = 200, IsNullable = true)]
        public string Mensagem { get; set; }

        [Column(Name = "Requisicoes", Default = 0)]
        public int Requisicoes { get; set; }

        [Column(Name = "Retornados", Default = 0)]
        public int Retornados { get; set; }
    }
}
