-- The price check's products: each packaging with its sale price.
CREATE OR REPLACE VIEW `VwCad_ProdutoConsultaBuscaPreco` AS
SELECT PE.`cProdutoEmbalagem`, PE.`Descricao`, PE.`cProduto`, PE.`Ean`, F.`PrecoVenda`
FROM `TbCad_ProdutoEmbalagem` PE
LEFT JOIN `TbCad_FormacaoPreco` F ON F.`cProdutoEmbalagem` = PE.`cProdutoEmbalagem`
