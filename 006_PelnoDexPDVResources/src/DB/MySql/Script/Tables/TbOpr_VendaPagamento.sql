CREATE TABLE IF NOT EXISTS TbOpr_VendaPagamento (
  cVenda DOUBLE NOT NULL,
  cFormaPagamento DOUBLE NOT NULL,
  cCliente DOUBLE NULL,
  cMeioPagamentoTroco DOUBLE NULL,
  cContaBancaria DOUBLE NULL,
  cVendaPagamento DOUBLE NOT NULL,
  Sequencia INT NOT NULL DEFAULT 0,
  Valor DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorIntegral DECIMAL(18,4) NOT NULL DEFAULT 0,
  PagamentoConcretizado TINYINT(1) NOT NULL DEFAULT 0,
  IdOrigemControle VARCHAR(255) NULL,
  IdOrigemAtendimentoFatura VARCHAR(255) NULL,
  IsPix TINYINT(1) NOT NULL DEFAULT 0,
  DescricaoPagador VARCHAR(60) NULL,
  IdePix VARCHAR(100) NULL,
  EndToEndIdPix VARCHAR(100) NULL,
  IsPixEstornado TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (cVenda, cFormaPagamento, cVendaPagamento)
)
GO
