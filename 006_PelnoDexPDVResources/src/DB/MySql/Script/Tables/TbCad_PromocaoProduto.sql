CREATE TABLE IF NOT EXISTS TbCad_PromocaoProduto (
  cPromocao DOUBLE NOT NULL,
  cProduto DOUBLE NOT NULL,
  PrecoVenda DECIMAL(18,4) NOT NULL DEFAULT 0,
  PrecoPromocao DECIMAL(18,4) NOT NULL DEFAULT 0,
  cEmpresa INT NULL,
  PRIMARY KEY (cPromocao, cProduto)
)
GO
