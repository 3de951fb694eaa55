using System;


using Veltatec.Data.Framework.Attributes;

using Newtonsoft.Json;

using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia.Enums;

namespace PelnoDex.Domain.Entities.CalreLia
{
    /// <summary>
    /// Cached product description from the tax-rule service. The only key part is the string
    /// CalreLiaId, so there is one row per service identifier, and the rows are not scoped by
    /// company. DataUltimaConsulta and DataRevisao are nullable DateTime values even though their
    /// columns do not set IsNullable, so code reading them must handle null.
    /// </summary>
    [Table( Name = "TbInt_CalreLiaHistoricoProdutosDescricao",
    Description = "Tabela de Históricos de Produtos Descrição da CalreLia" )]
    public class CalreLiaHistoricoProdutosDescricaoVO : PelnoDexEntity
    {
        /// <summary>
        ///     <para>Descrição: Código do Sistema</para>
        ///     <para>Conteúdo: C{cProduto}</para>
        /// </summary>
        [CompositeKeyPart]
        [Column( Name = "cCalreLiaId" )]
        public string CalreLiaId { get; set; }

        /// <summary>
        ///     <para>Descrição: Código do Produto</para>
        /// </summary>
        [Column( Name = "Codigo" )]
        public string Codigo { get; set; }

        /// <summary>
        ///     <para>Descrição: EAN</para>
        /// </summary>
        [Column( Name = "Ean" )]
        public string Ean { get; set; }

        /// <summary>
        /// Descrição
        /// </summary>
        [Column( Name = "Descricao", Length = 200 )]
        public string Descricao { get; set; }

        /// <summary>
        /// Data da Última Consulta
        /// </summary>
        [Column( Name = "DataUltimaConsulta", IsOnlyDatePart = false )]
        public DateTime? DataUltimaConsulta { get; set; }

        /// <summary>
        /// Data de Revisão
        /// </summary>
        [Column( Name = "DataRevisao", IsOnlyDatePart = false )]
        public DateTime? DataRevisao { get; set; }
    }
}
