/*
 * Records a SAFE serial in TbEgn_SerialSafe. It pairs a serial with a counter-serial for a user
 * and client at a given moment, and mirrors LiberacaoSafeVO with the serial pair in place of
 * passwords. The client link is optional, and CPF/CNPJ is the required identifier.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Base.Utils;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_SerialSafe", Description = "Tabela de Serial SAFE")]
    public class SerialSafeVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cSerialSafe", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }



        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código da Usuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "UsuarioLogin", Header = "Usuario Login", Description = "Usuario Login")]
        public string UsuarioLogin { get; set; }

        /// <summary>
        /// Serial and ContraSerial allow 200 characters each, longer than the other text columns in
        /// these entities.
        /// </summary>
        [Column(Name = "Serial", Header = "Serial", Description = "Serial", Length = 200)]
        public string Serial { get; set; }

        [Column(Name = "ContraSerial", Header = "Contra Serial", Description = "Contra Serial", Length = 200)]
        public string ContraSerial { get; set; }



        /// <summary>
        /// The client link may be empty.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// This column must hold a value, up to 14 characters, which fits an unpunctuated CNPJ or a
        /// CPF.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", Description = "CPF ou CNPJ da Cliente", IsNullable = false, Length = 14)]
        public string CpfCnpj { get; set; }



        [Column(Name = "Data", Header = "Data", Description = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

    }
}
