CREATE TABLE IF NOT EXISTS TbCad_TabelaPreco (
  cTabelaPreco DOUBLE NOT NULL,
  Descricao VARCHAR(60) NULL,
  cCliente DOUBLE NULL,
  cPlano DOUBLE NULL,
  IdGestor DOUBLE NOT NULL DEFAULT 0,
  cEmpresa INT NULL,
  PRIMARY KEY (cTabelaPreco)
)
GO
