/*
 * Holds the automatic email sending settings in TbThr_EmailServicoAutomatico. It has an on/off
 * flag that defaults to false and a delay between messages that defaults to 1, so a fresh row
 * leaves automatic sending switched off.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Email
{
    [Table(Name = "TbThr_EmailServicoAutomatico", Description = "Tabela de Configuração de Envio Automático de Email")]
    public class EmailServicoAutomaticoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEmailServicoAutomatico", Header = "Código", Description = "Código do Email Serviço Automático")]
        public double? Id { get; protected set; }

        [Column(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        [Column(Name = "Delay", Header = "Delay entre mensagens", Default = 1)]
        public int Delay { get; set; }

    }
}
