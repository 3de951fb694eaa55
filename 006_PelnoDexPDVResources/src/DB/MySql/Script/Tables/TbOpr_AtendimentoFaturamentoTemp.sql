CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoFaturamTemp (
  cAtendimentoFaturamento DOUBLE NOT NULL,
  cAtendimento DOUBLE NOT NULL,
  Tipo INT NOT NULL,
  cFormaPagamento DOUBLE NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  QtdeParcelas INT NOT NULL DEFAULT 0,
  IsConfirmado TINYINT(1) NOT NULL DEFAULT 0,
  cRedeCartao DOUBLE NULL,
  cBandeiraCartao DOUBLE NULL,
  NrAutorizacao VARCHAR(15) NULL,
  NrDoc VARCHAR(15) NULL,
  Fone VARCHAR(15) NULL,
  IsCredito TINYINT(1) NOT NULL DEFAULT 0,
  cBanco DOUBLE NULL,
  Agencia VARCHAR(20) NULL,
  NumeroConta VARCHAR(20) NULL,
  TitularCpfCnpj VARCHAR(14) NULL,
  TitularNome VARCHAR(60) NULL,
  TitularFone VARCHAR(15) NULL,
  ValeControle VARCHAR(50) NULL,
  PRIMARY KEY (cAtendimentoFaturamento, cAtendimento, Tipo)
)
GO
