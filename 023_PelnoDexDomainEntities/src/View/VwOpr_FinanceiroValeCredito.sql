-- The vouchers (ValeCreditoVW) with what is left of each: its value less the debits posted against it (CreditoBusiness.InserirDebito).
CREATE OR REPLACE VIEW `VwOpr_FinanceiroValeCredito` AS
SELECT v.*, v.`ValorVale` - COALESCE((SELECT SUM(m.`Debito`) FROM `TbOpr_FinanceiroCreditoMovimentacao` m WHERE m.`cValeCredito` = v.`cValeCredito`), 0) AS `ValorRestante`
FROM `TbOpr_FinanceiroValeCredito` v
