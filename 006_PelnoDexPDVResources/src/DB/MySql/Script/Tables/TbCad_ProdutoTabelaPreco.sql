CREATE TABLE IF NOT EXISTS TbCad_ProdutoTabelaPreco (
  cTabelaPreco DOUBLE NOT NULL,
  cProduto DOUBLE NOT NULL,
  PrecoVenda DECIMAL(18,4) NOT NULL DEFAULT 0,
  PrecoAtacado DECIMAL(18,4) NOT NULL DEFAULT 0,
  QuantidadeAtacado DECIMAL(18,4) NOT NULL DEFAULT 0,
  cEmpresa INT NULL,
  PRIMARY KEY (cTabelaPreco, cProduto)
)
GO
