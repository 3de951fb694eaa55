CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoTemp (
  cAtendimento DOUBLE NOT NULL,
  Tipo INT NOT NULL,
  cVendedor DOUBLE NULL,
  cCliente DOUBLE NULL,
  cCanalVenda DOUBLE NULL,
  DataHora DATETIME NULL,
  ValorTotal DECIMAL(18,4) NOT NULL DEFAULT 0,
  Comprador VARCHAR(60) NULL,
  Observacoes VARCHAR(600) NULL,
  cDav DOUBLE NULL,
  FreteValor DECIMAL(18,4) NOT NULL DEFAULT 0,
  cComanda DOUBLE NULL,
  cLocalizacaoComanda DOUBLE NULL,
  cEntregador DOUBLE NULL,
  NumeroIntegrantes INT NULL,
  cEmpresa INT NULL,
  PRIMARY KEY (cAtendimento, Tipo)
)
GO
