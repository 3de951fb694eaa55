CREATE TABLE IF NOT EXISTS TbCad_CanalVenda (
  cCanalVenda DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cCanalVenda)
)
GO
