/*
 * Links one build to one change request. Both references are composite key parts, so the pair of
 * cBuild and cSolicitacaoMudanca identifies a row.
 */
using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Dev
{
    [Table( Name = "TbDev_BuildSolicitacao", Description = "Tabela de Builds" )]
    public class BuildSolicitacaoVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo( Name = "cBuild", ForeignKey = "cBuild" )]
        public BuildVO Build
        {
            get;
            set;
        }

        /// <summary>
        /// Neither reference is marked nullable, so a row needs both a build and a change request.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo( Name = "cSolicitacaoMudanca", ForeignKey = "cSolicitacaoMudanca" )]
        public SolicitacaoMudancaVO Solicitacao
        {
            get;
            set;
        }
    }
}
