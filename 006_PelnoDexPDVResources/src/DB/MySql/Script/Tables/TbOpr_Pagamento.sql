CREATE TABLE IF NOT EXISTS TbOpr_Pagamento (
  cOperacaoPagamento DOUBLE NOT NULL,
  cOperacao DOUBLE NULL,
  cFormaPagamento DOUBLE NULL,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  QtdeParcelas INT NOT NULL DEFAULT 0,
  PRIMARY KEY (cOperacaoPagamento)
)
GO
