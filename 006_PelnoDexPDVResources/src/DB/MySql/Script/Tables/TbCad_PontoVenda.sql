CREATE TABLE IF NOT EXISTS TbCad_PontoVenda (
  cPontoVenda DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cPontoVenda)
)
GO
