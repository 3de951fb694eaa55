CREATE TABLE IF NOT EXISTS TbOpr_EcfLancamentoNaoFiscal (
  cLancamento DOUBLE NOT NULL,
  cOperacao DOUBLE NULL,
  cOperador DOUBLE NULL,
  cRegistradora DOUBLE NULL,
  cTesouraria DOUBLE NULL,
  TotalizadorNaoFiscal INT NOT NULL DEFAULT 0,
  DataHora DATETIME NULL,
  Observacoes VARCHAR(600) NULL,
  ValorCredito DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorDebito DECIMAL(18,4) NOT NULL DEFAULT 0,
  NumCOO INT NOT NULL DEFAULT 0,
  NumeroSerie VARCHAR(20) NULL,
  Estado INT NOT NULL DEFAULT 0,
  TipoLancamento INT NOT NULL DEFAULT 0,
  EncerramentoRegistradora TINYINT(1) NOT NULL DEFAULT 0,
  cRegistradoraAbertura DOUBLE NULL,
  cCentroCustoGestor DOUBLE NULL,
  Supervisor VARCHAR(60) NULL,
  PRIMARY KEY (cLancamento)
)
GO
