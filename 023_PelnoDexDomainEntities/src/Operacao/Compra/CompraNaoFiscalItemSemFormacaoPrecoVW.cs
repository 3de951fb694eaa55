/*
 * Maps a database view whose rows carry every mapped column of a non-fiscal purchase item,
 * inherited from CompraNaoFiscalItemVO, plus one promotion flag; the Table attribute marks it as a
 * view and names the resource that holds its SQL.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Enums.EFD;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "VwOpr_CompraNaoFiscalItemSemFormacaoPreco", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_CompraNaoFiscalItemSemFormacaoPreco.sql")]
    public class CompraNaoFiscalItemSemFormacaoPrecoVW : CompraNaoFiscalItemVO, IPersisted, IManagedEntity
    {
        [Column(Name = "IsPromocaoAtiva", Header = "Promoção Ativa?")]
        public bool IsPromocaoAtiva { get; set; }
    }
}
