/*
 * Maps the view VwOpr_PedidoCompraItemBonificado, built from the named SQL resource, onto the
 * bonus item entity. It adds no members and inherits every column, key and computed property of
 * PedidoCompraItemBonificadoVO.
 */
#region Usings
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Compra;
#endregion

namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "VwOpr_PedidoCompraItemBonificado", Description = "View de Items Bonificados de Pedidos de Compra", IsView = true, Resource = "View.VwOpr_PedidoCompraItemBonificado.sql")]
	public class PedidoCompraItemBonificadoVW : PedidoCompraItemBonificadoVO {

	}
}
