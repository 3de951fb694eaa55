CREATE TABLE IF NOT EXISTS TbOpr_FinanceiroRegistraAbert (
  cRegistradoraAbertura DOUBLE NOT NULL,
  cRegistradora DOUBLE NULL,
  cOperador DOUBLE NULL,
  SaldoInicial DECIMAL(18,4) NOT NULL DEFAULT 0,
  DataHoraAbertura DATETIME NULL,
  DataHoraEncerramento DATETIME NULL,
  Encerrada TINYINT(1) NOT NULL DEFAULT 0,
  Exportada TINYINT(1) NOT NULL DEFAULT 0,
  cRegistradoraAberturaGestor DOUBLE NULL,
  IpAbertura VARCHAR(255) NULL,
  NomePcAbertura VARCHAR(255) NULL,
  cOperacao DOUBLE NULL,
  PRIMARY KEY (cRegistradoraAbertura)
)
GO
