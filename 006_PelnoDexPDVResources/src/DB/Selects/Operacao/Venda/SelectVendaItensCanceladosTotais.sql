SELECT CASE WHEN @Tipo = 1
            THEN (SELECT COALESCE(SUM(V.ValorTotal), 0) FROM TbOpr_Venda V WHERE V.cRegistradoraAbertura = @RegistradoraAberturaId AND V.Estado = 2)
            ELSE (SELECT COALESCE(SUM(I.PrecoTotal), 0) FROM TbOpr_VendaItem I JOIN TbOpr_Venda V ON V.cVenda = I.cVenda WHERE V.cRegistradoraAbertura = @RegistradoraAberturaId AND I.Cancelado = 1)
       END AS PrecoTotalLiquido,
       CASE WHEN @Tipo = 1
            THEN (SELECT COUNT(*) FROM TbOpr_Venda V WHERE V.cRegistradoraAbertura = @RegistradoraAberturaId AND V.Estado = 2)
            ELSE (SELECT COUNT(*) FROM TbOpr_VendaItem I JOIN TbOpr_Venda V ON V.cVenda = I.cVenda WHERE V.cRegistradoraAbertura = @RegistradoraAberturaId AND I.Cancelado = 1)
       END AS Contador
