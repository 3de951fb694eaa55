CREATE TABLE IF NOT EXISTS TbCad_CanalVenda (
  cCanalVenda DOUBLE NOT NULL,
  Descricao VARCHAR(40) NULL,
  PRIMARY KEY (cCanalVenda)
)
GO
