/*
 * Configures automatic comanda printing for a company: an on/off switch, a number of attempts and
 * a timeout, stored in TbThr_ImpressaoComandaAutomatico.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Servico.Comanda
{
    [Table(Name="TbThr_ImpressaoComandaAutomatico",
		Description="Tabela de Configuração de Envio Automático de Email de Aniversário")]
	public class ImpressaoComandaAutomaticoVO : PelnoDexEntity
	{
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name="cImpressaoComandaAutomatico",
			Header="Código")]
		public double? Id { get; protected set; }

        [ColumnAttribute(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        /// <summary>
        /// IsUnique on the company link allows at most one configuration row per company.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", IsUnique = true)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Defaults are 1 attempt and a Timeout of 7; the unit of Timeout is not set in this class.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.Column(Name = "NumeroTentativas", Header = "Número Tentativas", Description = "Número de Tentativas", Default = 1)]
        public int NumeroTentativas { get; set; }

        [Veltatec.Data.Framework.Attributes.Column(Name = "Timeout", Header = "Timeout", Description = "Timeout", Default = 7)]
        public int Timeout { get; set; }
    }
}
