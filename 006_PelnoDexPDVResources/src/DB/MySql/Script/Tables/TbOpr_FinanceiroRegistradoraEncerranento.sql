CREATE TABLE IF NOT EXISTS TbOpr_FinanceiroRegistraEncer (
  cRegistradoraAbertura DOUBLE NOT NULL,
  ValorConferenciaDinheiro DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaCartao DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaPrazo DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaCheque DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaVale DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaBoleto DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaCredito DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaPix DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaDeposito DECIMAL(18,4) NOT NULL DEFAULT 0,
  ValorConferenciaTroca DECIMAL(18,4) NOT NULL DEFAULT 0,
  Exportado TINYINT(1) NOT NULL DEFAULT 0,
  cOperacao DOUBLE NULL,
  PRIMARY KEY (cRegistradoraAbertura)
)
GO
