-- The open table and delivery tickets as the PDV keeps them (AtendimentoMesaPdvVW), of its open-attendance type (3).
CREATE OR REPLACE VIEW `VwOpr_AtendimentoMesaPDV` AS
SELECT a.`cAtendimento` AS `cAtendimento`, a.`cEmpresa` AS `cEmpresa`, 3 AS `Tipo`, a.`cVendedor` AS `cVendedor`,
  a.`cCliente` AS `cCliente`, a.`DataHora` AS `DataHora`, a.`ValorTotalLiquido` AS `ValorTotal`, a.`Comprador` AS `Comprador`,
  a.`cComanda` AS `cComanda`, a.`cLocalizacaoComanda` AS `cLocalizacaoComanda`, a.`NumeroIntegrantes` AS `NumeroIntegrantes`,
  a.`cEntregador` AS `cEntregador`, a.`Observacoes` AS `Observacoes`
FROM `TbOpr_Atendimento` a
