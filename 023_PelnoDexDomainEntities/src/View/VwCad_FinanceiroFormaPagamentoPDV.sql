-- The sale payment forms (Venda) of every company (the PDV server's FormaPagamento).
CREATE OR REPLACE VIEW `VwCad_FinanceiroFormaPagamentoPDV` AS
SELECT e.`cEmpresa` AS `cEmpresa`, f.`cFormaPagamento` AS `cFormaPagamento`, f.`Descricao` AS `Descricao`,
  f.`cMeioPagamento` AS `cMeioPagamento`, f.`QtdeParcelas` AS `QtdeParcelas`, f.`DiasEntreParcelas` AS `DiasEntreParcelas`,
  f.`Mensal` AS `Mensal`, f.`Formula` AS `Formula`, f.`UsaMaxParcelas` AS `UsaMaxParcelas`, NULL AS `AcrescimoPercentual`,
  f.`IsPedirSenhaSupervisor` AS `RequerSenhaSuper`, NULL AS `PermitePrecoAtacado`, NULL AS `CartaoDebito`, NULL AS `CartaoCredito`
FROM `TbCad_FinanceiroFormaPagamento` f
CROSS JOIN `TbCad_Empresa` e
WHERE f.`Venda` = 1
