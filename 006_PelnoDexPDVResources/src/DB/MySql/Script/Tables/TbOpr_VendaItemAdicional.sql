CREATE TABLE IF NOT EXISTS TbOpr_VendaItemAdicional (
  cVendaItemAdicional DOUBLE NOT NULL,
  cVendaItem INT NOT NULL,
  cVenda DOUBLE NOT NULL,
  cProdutoAdicionalCategoriaItem DOUBLE NOT NULL DEFAULT 0,
  cProdutoAdicional DOUBLE NULL,
  ProdutoAdicionalDescricao VARCHAR(255) NULL,
  cProdutoBase DOUBLE NULL,
  QtdeEmbalagem DECIMAL(18,4) NOT NULL DEFAULT 0,
  cProdutoAdicCatgItemModificador DOUBLE NULL,
  cProdutoAdicionalModificador DOUBLE NULL,
  ProdutoAdicionalModDescricao VARCHAR(255) NULL,
  cProdutoModificador DOUBLE NULL,
  QtdeEmbalagemModificador DECIMAL(18,4) NOT NULL DEFAULT 0,
  ProdutoAdicionalTipo INT NOT NULL DEFAULT 0,
  Quantidade DECIMAL(18,4) NOT NULL DEFAULT 0,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (cVendaItemAdicional, cVendaItem, cVenda)
)
GO
