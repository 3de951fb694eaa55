/*
 * Maps an address type to table TbCad_PessoaEnderecoTipo as a lookup row with only an Id and a
 * description; PessoaEnderecoVO points at it through EnderecoTipo.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name = "TbCad_PessoaEnderecoTipo", Description = "Tabela de Cadastro de Tipos de Endereço")]
  public class PessoaEnderecoTipoVO : PelnoDexEntity
  {
    #region Propriedades
    [IncrementalKey]
    [Column(Name = "cEnderecoTipo", Header = "Código", Description = "Código do Tipo do Endereço")]
    public virtual double? Id { get; protected set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Tipo do Endereço", IsNullable = false, Length=60)]
    public virtual string Descricao { get; set; }
    #endregion

    #region Sobreescritas
    public override string DefaultText
    {
      // A null Descricao falls back to base.DefaultText; any non-null value, even an empty one, is
      // returned.
      get { return Descricao ?? base.DefaultText; }
    }
    #endregion
  }
}
