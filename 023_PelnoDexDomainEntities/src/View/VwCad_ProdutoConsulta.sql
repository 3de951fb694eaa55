-- The products' look-up: each packaging's price in each company with its stock; the figures kept elsewhere go as none.
CREATE OR REPLACE VIEW `VwCad_ProdutoConsulta` AS
SELECT E.`cEmpresa`, PE.`cProduto`, NULL AS `cProdutoReferencia`, NULL AS `EntradasNFe`, NULL AS `SaidasNFe`, NULL AS `SaidasECF`, NULL AS `EntregaFutura`,
  COALESCE(S.`EstoqueAtual`, 0) AS `EstoqueAtual`, NULL AS `ValorReal`, NULL AS `DiasSemMovimentacao`, NULL AS `DataHoraUltimaMovimentacao`,
  NULL AS `cOperacaoImagem`, 0 AS `IsPromocaoAtiva`, F.*, F.`cProdutoEmbalagem` AS `cProdutoEmbalagemPreferencia`
FROM `TbCad_FormacaoPreco` F
INNER JOIN `TbCad_ProdutoEmbalagem` PE ON PE.`cProdutoEmbalagem` = F.`cProdutoEmbalagem`
CROSS JOIN `TbCad_Empresa` E
LEFT JOIN `TbCad_ProdutoEstoque` S ON S.`cProdutoEmbalagem` = F.`cProdutoEmbalagem` AND S.`cEmpresa` = E.`cEmpresa`
