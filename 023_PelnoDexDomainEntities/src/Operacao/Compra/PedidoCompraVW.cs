/*
 * Reads purchase orders from the VwOpr_PedidoCompra view, defined by an embedded SQL resource,
 * with all mappings, the PrimeiroAnexo subquery and default text inherited from PedidoCompraVO,
 * plus the IPersisted contract.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts.Persistence;

using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "VwOpr_PedidoCompra", Description = "Tabela de Pedido de Compras", IsView = true, Resource = "View.VwOpr_PedidoCompra.sql")]
	public class PedidoCompraVW : PedidoCompraVO, IPersisted
	{
	}
}
