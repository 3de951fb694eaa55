CREATE OR REPLACE VIEW VwOpr_FinanceiroContasReceber AS
SELECT R.cContasReceber, R.cEmpresa, R.cCliente, R.cPortador, R.NumeroDocumento, R.cBaixa,
       R.Emissao, R.Vencimento, B.Pagamento,
       R.Valor, R.ValorJuros, R.ValorMulta, R.ValorPagoJuros, R.ValorPagoMulta, R.ValorPago,
       GREATEST(DATEDIFF(CURDATE(), R.Vencimento), 0) AS DiasAtraso,
       C.CarenciaAtraso,
       R.TaxaJuros, R.TaxaMulta, R.ValorTotal,
       CAST(0 AS DECIMAL(18,4)) AS ValorRefaturado,
       R.Observacoes, R.Comprador, R.Situacao
  FROM TbOpr_FinanceiroContasReceber R
 INNER JOIN TbCad_Cliente C ON C.cCliente = R.cCliente
  LEFT JOIN TbOpr_FinanceiroContasRecBaixa B ON B.cContasReceber = R.cContasReceber
GO
