/*
 * One invoice item: its product, tax collection, optional returned-tax data and import
 * declarations, with read-only properties that forward to the tax collection. Produto, Impostos
 * and DiList are created in the constructor and are get-only, so they are never null and are
 * filled in place.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeDetImposto;
using Veltatec.NFe.Business.BusinessArgs.InfNFeDetProduto;
using Veltatec.NFe.Model.InfNFe.Detalhe;
using Veltatec.NFe.Model.InfNFe.Detalhe.DeclaracaoImportacao;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeDetArgs
    {
        public string NumeroItem { get; set; }
        public string InformacaoAdicional { get; set; }
        public decimal ValorTotalTributos { get; set; }
        public InfNFeDetProdutoArgs Produto { get; }
        public InfNFeDetImpostoCollectionArgs Impostos { get; }
        public impostoDevol ImpostoDevolvido { get; set; }
        public List<DI> DiList { get; }

        /// <summary>
        /// These forwarding properties call into Impostos on every read, so each access recomputes
        /// from the current tax entries instead of caching a value.
        /// </summary>
        public decimal? qBCMonoRet => this.Impostos.GetqBCMonoRet();

        public decimal? vICMSMonoRet => this.Impostos.GetvICMSMonoRet();

        public IList<string> IcmsCsts => this.Impostos.GetIcmsCsts();

        public bool HasIbsCbs => this.Impostos.HasIbsCbs();

        public bool HasIbsCbsMono => this.Impostos.HasIbsCbsMono();

        public IList<gIBSCBS> gIBSCBSList => this.Impostos.GetgIBSCBSList();

        public List<gCredPresOper> gCredPresOperList => this.Impostos.GetgCredPresOperList();

        public IList<gIBSCBSMono> gIBSCBSMonoList => this.Impostos.GetgIBSCBSMonoList();

        public InfNFeDetArgs()
        {
            // Starts at zero until a caller sets the item's total tax estimate.
            ValorTotalTributos = decimal.Zero;
            this.Produto = new InfNFeDetProdutoArgs();
            this.Impostos = new InfNFeDetImpostoCollectionArgs();
            this.DiList = new List<DI>();
        }
    }
}
