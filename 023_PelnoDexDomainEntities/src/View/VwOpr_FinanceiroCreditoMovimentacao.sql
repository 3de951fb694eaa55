-- The credit movements (CreditoMovimentacaoVW) with the customer of their person and the control number of their voucher (CreditoBusiness.GetValeCreditoSaldo sums a voucher's movements by it).
CREATE OR REPLACE VIEW `VwOpr_FinanceiroCreditoMovimentacao` AS
SELECT m.*, c.`cCliente`, v.`IdControle`
FROM `TbOpr_FinanceiroCreditoMovimentacao` m
LEFT JOIN `TbCad_Cliente` c ON c.`cPessoa` = m.`cPessoa`
LEFT JOIN `TbOpr_FinanceiroValeCredito` v ON v.`cValeCredito` = m.`cValeCredito`
