CREATE TABLE IF NOT EXISTS TbCad_PromocaoScanItem (
  cPromocao DOUBLE NOT NULL,
  cPromocaoItem DOUBLE NOT NULL,
  Tipo INT NOT NULL DEFAULT 0,
  Quantidade INT NOT NULL DEFAULT 0,
  cEmpresa INT NULL,
  PRIMARY KEY (cPromocao, cPromocaoItem)
)
GO
