using System.Web.UI;

using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Enumeradores;
namespace PelnoDex.Web.Gui.Controls
{
    /// <summary>
    /// Carries the data needed to open a person's form, either an individual or a company.
    /// </summary>
    public class OperacaoPessoaFisicaJuridicaArgs
    {
        /// <summary>
        /// Operacao a ser realizada
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Tipo de Pessoa Fisica ou Juridica
        /// </summary>
        public IEntity Entity { get; set; }
        /// <summary>
        /// Pessoa Fisica a ser editada ou selecionada
        /// </summary>
        public IEntity EntityFisica { get; set; }
        /// <summary>
        /// Pessoa Juridica a ser editada ou selecionada
        /// </summary>
        public IEntity EntityJuridica { get; set; }
        /// <summary>
        /// Url de pessoa fisica que deve estar cadastrado no menu
        /// </summary>
        public string UrlFisica { get; set; }
        /// <summary>
        /// Url de pessoa juridica que deve estar cadastrado no menu
        /// </summary>
        public string UrlJuridica { get; set; }
        /// <summary>
        /// Pessoa
        /// </summary>
        public PessoaVO Pessoa { get; set; }
        /// <summary>
        /// Tipo de Pessoa
        /// </summary>
        public string TipoPessoa { get; set; }
        /// <summary>
        /// GridPanelId
        /// </summary>
        public string GridPanelId { get; set; }
        /// <summary>
        /// TabPanelId
        /// </summary>
        public string TabPanelId { get; set; }
        /// <summary>
        /// Page
        /// </summary>
        public Page Page { get; set; }
    }
}
