CREATE TABLE IF NOT EXISTS TbOpr_Operacao (
  cOperacao DOUBLE NOT NULL,
  Descricao VARCHAR(200) NULL,
  Usuario VARCHAR(60) NULL,
  DataHora DATETIME NULL,
  cOperacaoOrigem DOUBLE NULL,
  cVendaOrigem DOUBLE NULL,
  PRIMARY KEY (cOperacao)
)
GO
