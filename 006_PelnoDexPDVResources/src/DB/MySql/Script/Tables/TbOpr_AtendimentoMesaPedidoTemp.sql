CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoMesaPedidoTemp (
  cAtendimentoMesaPedido DOUBLE NOT NULL,
  cAtendimento DOUBLE NOT NULL,
  cVendedor DOUBLE NOT NULL DEFAULT 0,
  cPontoVenda DOUBLE NULL,
  DataHora DATETIME NULL,
  DataHoraEnvio DATETIME NULL,
  DataHoraImpressao DATETIME NULL,
  PRIMARY KEY (cAtendimentoMesaPedido, cAtendimento)
)
GO
