CREATE OR REPLACE VIEW VwOpr_AtendimentoItemTemp AS
SELECT I.*,
       V.Descricao AS VendedorDescricao
  FROM TbOpr_AtendimentoItemTemp I
  LEFT JOIN TbCad_Vendedor V ON V.cVendedor = I.cVendedor
GO
