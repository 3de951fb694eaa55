-- The waiter app's products: each packaging in each company, with its price, group and unit.
CREATE OR REPLACE VIEW `VwCad_ProdutoConsultaGourmet` AS
SELECT PE.`cProdutoEmbalagem`, E.`cEmpresa`, PE.`cProduto`, 0 AS `cProdutoAdicionalCategoria`, PE.`Descricao`, F.`PrecoVenda`, 0 AS `EstoqueAtual`,
  U.`Sigla` AS `Unidade`, NULL AS `cArquivo`, 0 AS `PermiteQtdFracionadaNaVenda`, P.`cProdutoGrupo`
FROM `TbCad_ProdutoEmbalagem` PE
INNER JOIN `TbCad_Produto` P ON P.`cProduto` = PE.`cProduto`
CROSS JOIN `TbCad_Empresa` E
LEFT JOIN `TbCad_FormacaoPreco` F ON F.`cProdutoEmbalagem` = PE.`cProdutoEmbalagem`
LEFT JOIN `TbCad_ProdutoUnidade` U ON U.`cProdutoUnidade` = PE.`cProdutoUnidade`
