CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoPagamento (
  cAtendimentoPagamento DOUBLE NOT NULL,
  cAtendimento DOUBLE NOT NULL DEFAULT 0,
  cOperacao DOUBLE NULL,
  PRIMARY KEY (cAtendimentoPagamento)
)
GO
