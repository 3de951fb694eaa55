-- The add-ons of each add-on category (ProdutoAdicionalCategoriaItemPdvVW), with the add-on's prices and flags.
CREATE OR REPLACE VIEW `VwCad_ProdutoAdicionalCategoriaItemPDV` AS
SELECT i.`cProdutoAdicionalCategoriaItem` AS `cProdutoAdicionalCategoriaItem`, i.`cProdutoAdicional` AS `cProdutoAdicional`,
  a.`Descricao` AS `ProdutoAdicionalDescricao`, i.`cProdutoAdicionalCategoria` AS `cProdutoAdicionalCategoria`,
  c.`Descricao` AS `ProdutoAdicionalCategoriaDescricao`, a.`cProdutoEmbalagemBase` AS `cProdutoEmbalagemBase`,
  a.`QtdeEmbalagem` AS `QtdeEmbalagem`, a.`IsAdicional` AS `IsAdicional`, a.`PrecoAdicional` AS `PrecoAdicional`,
  a.`IsAceitaMultiplosAdicionais` AS `IsAceitaMultiplosAdicionais`, a.`IsRemovedor` AS `IsRemovedor`,
  a.`DescontoRemovedor` AS `DescontoRemovedor`, a.`IsAceitaMultiplosRemovedores` AS `IsAceitaMultiplosRemovedores`,
  a.`IsModificador` AS `IsModificador`, a.`PrecoModificador` AS `PrecoModificador`,
  a.`cProdutoAdicionalCategoriaModificador` AS `cProdutoAdicionalCategoriaModificador`,
  m.`Descricao` AS `ProdutoAdicionalCategoriaModificadorDescricao`, i.`IsInativo` AS `IsInativo`
FROM `TbCad_ProdutoAdicionalCategoriaItem` i
INNER JOIN `TbCad_ProdutoAdicional` a ON a.`cProdutoAdicional` = i.`cProdutoAdicional`
INNER JOIN `TbCad_ProdutoAdicionalCategoria` c ON c.`cProdutoAdicionalCategoria` = i.`cProdutoAdicionalCategoria`
LEFT JOIN `TbCad_ProdutoAdicionalCategoria` m ON m.`cProdutoAdicionalCategoria` = a.`cProdutoAdicionalCategoriaModificador`
