CREATE TABLE IF NOT EXISTS TbCad_FinanceiroRegistradora (
  cRegistradora DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cRegistradora)
)
GO
