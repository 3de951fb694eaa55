CREATE TABLE IF NOT EXISTS TbOpr_AtendimentoMescladoTemp (
  cVenda DOUBLE NOT NULL,
  cAtendimentoMesclado DOUBLE NOT NULL,
  cAtendimento DOUBLE NOT NULL,
  DataHora DATETIME NULL,
  cComanda DOUBLE NULL,
  cLocalizacaoComanda DOUBLE NULL,
  cVendedor DOUBLE NULL,
  cCliente DOUBLE NULL,
  PRIMARY KEY (cVenda, cAtendimentoMesclado, cAtendimento)
)
GO
