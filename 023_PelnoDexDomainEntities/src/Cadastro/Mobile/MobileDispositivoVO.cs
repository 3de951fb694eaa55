/*
 * Records one mobile device for a required company and user, with an optional model name and a
 * required IMEI of up to 20 characters; its display text prefers the model.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Mobile
{
    /// <summary>
    /// Mobile device allowed to use the mobile apps, by company and user, identified by its IMEI.
    /// </summary>
    [Table(Name = "TbCad_MobileDispositivo", Description = "Tabela de Cadastro de Dispositivos Móveis")]
    public class MobileDispositivoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cMobileDispositivo", Header = "Código", Description = "Código do Dispositivo")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Both links are required, so a device row always names a company and a user.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Modelo", Header = "Modelo", Description = "Modelo do Dispositivo", IsNullable = true, Length = 100)]
        public string Modelo { get; set; }

        /// <summary>
        /// Indexed and required, unlike Modelo.
        /// </summary>
        [Index, Column(Name = "Emei", Header = "Emei", Description = "IMEI do Dispositivo", IsNullable = false, Length = 20)]
        public string Emei { get; set; }

        /// <summary>
        /// Tries Modelo, then Emei, then the base text, so a device saved without a model shows its
        /// IMEI.
        /// </summary>
        public override string DefaultText => Modelo ?? Emei ?? base.DefaultText;
    }
}
