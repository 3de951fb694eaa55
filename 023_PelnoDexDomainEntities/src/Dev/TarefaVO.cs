/*
 * Maps a development task to its table through attribute metadata: links to a project, an
 * operation, an optional change request, the delegating user, the developer and the tester, plus
 * state, timestamps, deadline, duration and notes. PrimeiroAnexo is not a stored column but a
 * value that the correlated subquery built by PrimeiroAnexoQuery supplies. DefaultText shows the
 * task by the description of its state.
 */
using PelnoDex.Domain.Entities.Cadastro.Desenvolvedor;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Dev;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using System;
using Veltatec.Base;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Upload;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table(Name = "TbDev_Tarefa", Description = "Tabela de Tarefas")]
    public class TarefaVO : PelnoDexEntity
    {        
        /// <summary>
        /// The key has a protected setter, so code outside the class hierarchy can read it but
        /// cannot assign it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cTarefa", Header = "Código")]
        public double? Id { get; protected set; }

        [BelongsTo(Name = "cProjeto", ForeignKey = "cProjeto")]
        public ProjetoVO Projeto { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cSolicitacaoMudanca", ForeignKey = "cSolicitacaoMudanca", IsNullable = true)]
        public SolicitacaoMudancaVO SolicitacaoMudanca { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public TarefaEstadoEnum Estado { get; set; }

        /// <summary>
        /// UsuarioDelegador and UsuarioUltimo use different local columns but name the same foreign
        /// key, cUsuario. Desenvolvedor and DesenvolvedorTeste do the same with cDesenvolvedor.
        /// </summary>
        [BelongsTo(Name = "cUsuarioDelegador", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioDelegador { get; set; }

        [BelongsTo(Name = "cDesenvolvedor", ForeignKey = "cDesenvolvedor", IsNullable = true)]
        public DesenvolvedorVO Desenvolvedor { get; set; }

        [BelongsTo(Name = "cDesenvolvedorTeste", ForeignKey = "cDesenvolvedor", IsNullable = true)]
        public DesenvolvedorVO DesenvolvedorTeste { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", IsNullable = true, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// The deadline is kept three ways: as a date, as a time of day and as a combined
        /// date-time. Nothing in this class derives one from the others, so code that changes the
        /// deadline has to set all three.
        /// </summary>
        [Column(Name = "DataPrazo", Header = "Data Prazo")]
        public DateTime DataPrazo { get; set; }

        [Column(Name = "HoraPrazo", Header = "Hora Prazo")]
        public TimeSpan HoraPrazo { get; set; }

        [Column(Name = "DataHoraPrazo", Header = "D/H Prazo", IsOnlyDatePart = false)]
        public DateTime DataHoraPrazo { get; set; }

        [BelongsTo(Name = "cUsuarioUltimo", ForeignKey = "cUsuario")]
        public UsuarioVO UsuarioUltimo { get; set; }

        [Column(Name = "DataHoraUltimo", Header = "Data/Hora Último", IsOnlyDatePart = false)]
        public DateTime DataHoraUltimo { get; set; }

        [Column(Name = "Observacao", Header = "Observação", IsNullable = false, DbType = System.Data.DbType.AnsiString)]
        public string Observacao { get; set; }

        [Column(Name = "HorasDuracao", Header = "Duração", Default = 0)]
        public int HorasDuracao { get; set; }

        /// <summary>
        /// SubQueryFuncName names the method PrimeiroAnexoQuery as a string, so renaming the method
        /// without updating this text breaks the link.
        /// </summary>
        [Column(Name = "PrimeiroAnexo", Header = "Primeiro Anexo", IsAppComputed = true, IsSubQuery = true, SubQueryFuncName = "PrimeiroAnexoQuery")]
        public double? PrimeiroAnexo { get; set; }

        /// <summary>
        /// Builds the subquery behind PrimeiroAnexo over ArquivoOperacaoVO. It selects the
        /// attachment's Operacao.Id through Max(1) and ties the result to fatherQuery at
        /// accessPathReference.
        /// </summary>
        public Veltatec.Data.Framework.SqlCommand.QueryCommand PrimeiroAnexoQuery(Veltatec.Data.Framework.SqlCommand.QueryCommand fatherQuery, string accessPathReference)
        {
            // Both instances are blank and serve as handles for the property paths named in the
            // lambdas below.
            var arquivoOperacao = new ArquivoOperacaoVO();
            var solicitacao = new SolicitacaoMudancaVO();

            var query = Veltatec.Data.Framework.SqlCommand.QueryCommand.OfSub(arquivoOperacao)
                             .Select(() => arquivoOperacao.Operacao.Id).Max(1);

            // The criteria pair a company-id comparison with an operation-id comparison. Each ties
            // the attachment's Operacao to the parent-side path, which is written through Operacao
            // on the SolicitacaoMudancaVO handle.
            return query.Where(DetachedCriteria.New(
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Empresa.Id, fatherQuery, accessPathReference, solicitacao.Operacao.Empresa.Id),
                () => query.EqProperty(arquivoOperacao.Operacao, arquivoOperacao.Operacao.Id, fatherQuery, accessPathReference, solicitacao.Operacao.Id)));
        }

        /// <summary>
        /// The display text is the EnumUtils description of Estado, so any two tasks in the same
        /// state show the same text.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return EnumUtils.Description(this.Estado);
            }
        }
    }        
}
