CREATE TABLE IF NOT EXISTS TbCad_PromocaoScanProd (
  cPromocao DOUBLE NOT NULL,
  cPromocaoItem DOUBLE NOT NULL,
  cProduto DOUBLE NOT NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cPromocao, cPromocaoItem, cProduto)
)
GO
