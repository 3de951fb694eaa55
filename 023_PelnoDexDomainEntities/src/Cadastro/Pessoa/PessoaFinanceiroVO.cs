/*
 * Maps a bank-account record of a PessoaVO to table TbCad_PessoaFinanceiro, linking a
 * FinanceiroBancoVO and holding branch, account, manager and notes as text. Its display text is
 * the notes.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_PessoaFinanceiro", Description = "Tabela de Cadastro Financeiro de Cliente")]
  public class PessoaFinanceiroVO : PelnoDexEntity
  {
    #region Propriedades
    /// <summary>
    /// Id carries [IncrementalKey] while Pessoa below carries [CompositeKeyPart], so the key
    /// attributes span both members.
    /// </summary>
    [IncrementalKey]
    [Column(Name = "cPessoaFinanceiro", Header = "Código", Description = "Código do Financeiro de Cliente")]
    public virtual double? Id { get; protected set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente")]
    public virtual PessoaVO Pessoa { get; set; }

    [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Código do Banco")]
    public virtual FinanceiroBancoVO Banco { get; set; }

    [Column(Name = "Agencia", Header = "Agência", Description = "Agência", IsNullable = false, Length=60)]
    public virtual string Agencia { get; set; }

    [Column(Name = "Conta", Header = "Conta Corrente", Description = "Conta Corrente", IsNullable = false, Length=60)]
    public virtual string Conta { get; set; }

    /// <summary>
    /// ChequeEspecial is a non-nullable bool, so a new record starts as false.
    /// </summary>
    [Column(Name = "ChequeEspecial", Header = "Cheque Especial", Description = "Cheque Especial")]
    public virtual bool ChequeEspecial { get; set; }

    /// <summary>
    /// TelefoneAgencia is the only text column here that sets neither IsNullable = false nor a
    /// Length.
    /// </summary>
    [Column(Name = "TelefoneAgencia", Header = "Tel. da Agência", Description = "Telefone Agência")]
    public virtual string TelefoneAgencia { get; set; }

    [Column(Name = "Gerente", Header = "Gerente", Description = "Nome de Gerente da Agência", IsNullable = false, Length=60)]
    public virtual string Gerente { get; set; }

    [Column(Name = "Observacao", Header = "Observação", Description = "Observação de Cliente Financeiro", IsNullable = false, Length=500)]
    public virtual string Observacao { get; set; }
    #endregion

    #region Sobreescritas
    public override string DefaultText
    {
      // Observacao is returned with no fallback to base.DefaultText, so a null Observacao gives a
      // null display text.
      get { return Observacao; }
    }
    #endregion
  }
}
