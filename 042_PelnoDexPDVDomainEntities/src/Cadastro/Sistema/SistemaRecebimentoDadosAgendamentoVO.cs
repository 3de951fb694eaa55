/*
 * Records a scheduled data reception in TbSys_RecDadosAgendamento. It keeps when the reception was
 * scheduled and by whom, when it was received and by whom, a message and a state. Three flags
 * choose whether configuration, product and client tables are received.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;
using System;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Sistema
{
    [Table(Name = "TbSys_RecDadosAgendamento", Description = "Agendamento de Recebimento de Dados")]
    public class SistemaRecebimentoDadosAgendamentoVO : PdvEntity
    {

        #region Propriedades

        /// <summary>
        /// Marked IncrementalKey and nullable. The protected setter stops code outside this class
        /// and its subclasses from assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cAgendamento", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "DataHoraId", Header = "ID Data/Hora")]
        public string DataHoraId { get; set; }

        [Column(Name = "DataHoraAgendamento", Header = "Data/Hora do Agendamento", IsNullable = false, IsOnlyDatePart = false)]
        public DateTime DataHoraAgendamento { get; set; }

        /// <summary>
        /// Nullable in both the property and the column, unlike DataHoraAgendamento, which is
        /// required.
        /// </summary>
        [Column(Name = "DataHoraRecebimento", Header = "Data/Hora do Recebimento", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime? DataHoraRecebimento { get; set; }

        [Column(Name = "Mensagem", Header = "Mensagem")]
        public string Mensagem { get; set; }

        [Column(Name = "UsuarioAgendamento", Header = "Nome do Usuário", Length = 60)]
        public string UsuarioAgendamento { get; set; }

        [Column(Name = "UsuarioRecebimento", Header = "Nome do Usuário", Length = 60)]
        public string UsuarioRecebimento { get; set; }

        /// <summary>
        /// Each of the three reception flags declares Default = false on its column.
        /// </summary>
        [Column(Name = "IsReceberConfiguracoes", Header = "Receber Tabelas de Configurações?", Default = false)]
        public bool IsReceberConfiguracoes { get; set; }

        [Column(Name = "IsReceberProdutos", Header = "Receber Tabelas de Produtos?", Default = false)]
        public bool IsReceberProdutos { get; set; }

        [Column(Name = "IsReceberClientes", Header = "Receber Tabelas de Clientes?", Default = false)]
        public bool IsReceberClientes { get; set; }
        /// <summary>
        /// Holds a RecebimentoDadosAgendamentoEstadoEnum value. This class has no DefaultText
        /// override, so the base text is used.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public RecebimentoDadosAgendamentoEstadoEnum Estado { get; set; }

        #endregion

    }
}
