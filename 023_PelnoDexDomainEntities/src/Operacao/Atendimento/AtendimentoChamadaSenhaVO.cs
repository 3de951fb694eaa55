using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    /// <summary>
    /// Call number (senha) handed to a customer for a sale started at a point of sale. The
    /// sequence counts per day and restarts after 998; IdOrigemPdv ties the number to the sale of
    /// the point of sale, so a re-sent sale keeps its number.
    /// </summary>
    [Table(Name = "TbOpr_AtendimentoChamadaSenha", Description = "Tabela de Senhas de Chamada do Atendimento")]
    public class AtendimentoChamadaSenhaVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAtendimentoChamadaSenha", Header = "Código")]
        public double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cAtendimento", ForeignKey = "cAtendimento", Description = "Código do Atendimento", IsNullable = true)]
        public AtendimentoVO Atendimento { get; set; }

        [Index, Column(Name = "IdOrigemPdv", Header = "Código Origem", IsNullable = true, Length = 100)]
        public string IdOrigemPdv { get; set; }

        [Index, Column(Name = "Data", Header = "Data", IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora")]
        public TimeSpan Hora { get; set; }

        [Column(Name = "Sequencia", Header = "Senha")]
        public int Sequencia { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        public override string DefaultText => Sequencia.ToString();
    }
}
