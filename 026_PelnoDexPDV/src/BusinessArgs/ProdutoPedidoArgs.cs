using System.Collections.Generic;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;

namespace PelnoDex.PDV.BusinessArgs;

/// <summary>
/// Describes a single product line being added to a table order; the nullable totals are left null
/// when no adds, removals or modifiers apply.
/// </summary>
public class ProdutoPedidoArgs {
    /// <summary>
    /// Recebe o produto a ser pedido.
    /// </summary>
    public ProdutoVW? Produto { get; set; }

    /// <summary>
    /// Recebe a quantidade 
    /// </summary>
    public decimal Quantidade { get; set; }
        
    /// <summary>
    /// Recebe o preco do produto no pedido
    /// </summary>
    public decimal PrecoVenda { get; set; }

    /// <summary>
    /// Recebe o produtoPrincipalId (para os casos em que os produtos possuem id digitados pelo usuario)
    /// </summary>
    public double? ProdutoPrincipalId { get; set; }

    /// <summary>
    /// Recebe a obervacao
    /// </summary>
    public string? Observacao { get; set; }

    /// <summary>
    /// Recebe o preco total dos adicionais
    /// </summary>
    public decimal? PrecoAdicionalTotal { get; set; }

    /// <summary>
    /// Recebe o desconto total dos remodores
    /// </summary>
    public decimal? DescontoRemovedorTotal { get; set; }

    /// <summary>
    /// Recebe o preco total dos modificadores
    /// </summary>
    public decimal? PrecoModificadorTotal { get; set; }

    /// <summary>
    /// Recebe os adicionais dos produtos
    /// </summary>
    public IList<AtendimentoMesaItemAdicional>? AtendimentoMesaItemAdicionalList { get; set; }
}
