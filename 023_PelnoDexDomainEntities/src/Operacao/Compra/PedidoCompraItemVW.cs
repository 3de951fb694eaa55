/*
 * Reads purchase order items from the VwOpr_PedidoCompraItem view, whose SQL comes from an
 * embedded resource, reusing every mapped member of PedidoCompraItemVO and adding the IPersisted
 * contract.
 */
using Newtonsoft.Json;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts.Persistence;

using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Compra
{
    [Table(Name = "VwOpr_PedidoCompraItem", Description = "View de Items de Pedidos de Compra", IsView = true, Resource = "View.VwOpr_PedidoCompraItem.sql")]
	public class PedidoCompraItemVW : PedidoCompraItemVO, IPersisted
	{
	}
}
