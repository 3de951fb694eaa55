/*
 * Records, for each supervisor and release type, whether that supervisor holds permission. The
 * rows are mapped onto TbCad_SupervisorAcessoLiberacao through the data framework's attributes.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;

namespace PelnoDex.Domain.Entities.Sistema.Supervisor
{
    /// <summary>
    /// There is no incremental key here. The two CompositeKeyPart references together form the
    /// row's key: the supervisor through cUsuario and the release type through
    /// cSupervisorTipoLiberacaoItem. Permissao carries the yes-or-no answer for that pair.
    /// </summary>
    [Table(Name = "TbCad_SupervisorAcessoLiberacao", Description = "Tabela de Acesso de Supervisor")]
    public class SupervisorAcessoLiberacaoVO : PelnoDexEntity
    {
        /// <summary>
        /// Usuario
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Usuário")]
        public SupervisorOperacionalVO Supervisor { get; set; }

        /// <summary>
        /// Tipo de Liberação
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cSupervisorTipoLiberacaoItem", ForeignKey = "cSupervisorTipoLiberacaoItem", Description = "Tipo de Liberação")]
        public SupervisorTipoLiberacaoItemVO TipoLiberacao { get; set; }

        /// <summary>
        /// Permissão
        /// </summary>
        [Column(Header = "Permissão", Name = "Permissao", Description = "Permissão de Usuário para acessar o Menu")]
        public bool Permissao { get; set; }
    }
}
