/*
 * Maps the price-formation header of a supplier invoice. The invoice is the only composite key
 * part, so an invoice has at most one header; its lines point back to it through the same Numero
 * column. The header also records the operation and the user who last changed it. IsConcluida
 * shows whether price formation is finished. DataUltimaAlteracao is nullable, so a header that was
 * never changed has no date.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [Table(Name = "TbOpr_NotaFiscalFornecedorFormacaoPreco", Description = "Tabela de Formação de Preço de Notas Fiscais de Fornecedores")]
    public class NotaFiscalFornecedorFormacaoPrecoVO : PelnoDexPersistableEntity
    {
        #region Relacionamentos

        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal de Entrada")]
        public NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
        public UsuarioVO UsuarioUltimaAlteracao { get; set; }

        #endregion

        #region Atributos

        [Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataUltimaAlteracao { get; set; }

        [Column(Name = "IsConcluida", Header = "IsConcluida")]
        public bool IsConcluida { get; set; }

        #endregion
    }
}
