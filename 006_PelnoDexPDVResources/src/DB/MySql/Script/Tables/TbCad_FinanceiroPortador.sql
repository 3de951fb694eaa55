CREATE TABLE IF NOT EXISTS TbCad_FinanceiroPortador (
  cPortador DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  PRIMARY KEY (cPortador)
)
GO
