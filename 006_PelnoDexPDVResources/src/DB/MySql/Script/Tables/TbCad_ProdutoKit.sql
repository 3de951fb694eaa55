CREATE TABLE IF NOT EXISTS TbCad_ProdutoKit (
  cProdutoPrincipal DOUBLE NOT NULL,
  cProduto DOUBLE NOT NULL,
  PrecoVenda DECIMAL(18,4) NOT NULL DEFAULT 0,
  Quantidade DECIMAL(18,4) NOT NULL DEFAULT 0,
  PRIMARY KEY (cProdutoPrincipal, cProduto)
)
GO
