CREATE OR REPLACE VIEW VwOpr_VendaPagamentoPix AS
SELECT P.*
  FROM TbOpr_VendaPagamento P
 WHERE P.IsPix = 1
GO
