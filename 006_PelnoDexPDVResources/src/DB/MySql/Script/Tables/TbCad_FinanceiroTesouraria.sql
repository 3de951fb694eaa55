CREATE TABLE IF NOT EXISTS TbCad_FinanceiroTesouraria (
  cTesouraria DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cTesouraria)
)
GO
