CREATE TABLE IF NOT EXISTS TbCad_PromocaoPlano (
  cPromocao DOUBLE NOT NULL,
  cPlano DOUBLE NOT NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cPromocao, cPlano)
)
GO
