CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoFatParcTemp (
  cAtendimentoFaturamentoParcela DOUBLE NOT NULL,
  cAtendimentoFaturamento DOUBLE NOT NULL,
  cAtendimento DOUBLE NOT NULL,
  Tipo INT NOT NULL,
  Emissao DATETIME NULL,
  Vencimento DATETIME NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  NumeroCheque VARCHAR(255) NULL,
  NumeroDocumento VARCHAR(255) NULL,
  cPortador DOUBLE NULL,
  PRIMARY KEY (cAtendimentoFaturamentoParcela, cAtendimentoFaturamento, cAtendimento, Tipo)
)
GO
