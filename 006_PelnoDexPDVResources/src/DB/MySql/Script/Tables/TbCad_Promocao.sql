CREATE TABLE IF NOT EXISTS TbCad_Promocao (
  cPromocao DOUBLE NOT NULL,
  DataInicial DATETIME NULL,
  DataFinal DATETIME NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cPromocao)
)
GO
