// Stands in for the Cydelia API, the ViaCEP service (ws/{cep}/json/) and the Cielo authentication page:
// every route the pages call, with their paths and query names (with or without the final slash).
// Answers are the envelope { IsSuccess, Message, Data } in PascalCase (ViaCEP answers in its own shape).
// Settings: --urls (default http://127.0.0.1:5080) and --TaxaMensal (% a.m., default 3.5).
// Use: var app = Servidor.Criar(new[] { "--urls", "http://127.0.0.1:0" }); await app.StartAsync(); app.Urls...
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using Cydelia.App.Models;
using Cydelia.Utils.ViewModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Cydelia.Api
{
    public static class Servidor
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All)
        };

        public static WebApplication Criar(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");

            var app = builder.Build();
            var banco = new Banco(builder.Configuration.GetValue("TaxaMensal", 3.5));

            // Autenticação.
            Post<LoginViewModel>(app, banco, "auth/login", (m, r) => banco.Login(m));
            Post<RecuperarSenhaViewModel>(app, banco, "auth/recuperar_senha", (m, r) => banco.RecuperarSenha(m));
            Post<AlterarSenhaViewModel>(app, banco, "auth/alterar_senha", (m, r) => banco.AlterarSenha(m));

            // Cliente.
            Post<SimulacaoViewModel>(app, banco, "cliente/simulacao_pf", (m, r) => banco.Simular(m));
            Get(app, banco, "cliente/verificar_cpf", r => banco.VerificarCpf(r.Query["cpf"]));
            Post<CodigoConfirmacaoViewModel>(app, banco, "cliente/gerar_codigo_confirmacao_pf", (m, r) => banco.GerarCodigoPf(m));
            Get(app, banco, "cliente/gerar_codigo_confirmacao_pf", r => r.Query.ContainsKey("codigo")
                ? banco.ConferirCodigoPj(Inteiro(r, "cliente_id"), r.Query["codigo"])
                : banco.GerarCodigoPj(Inteiro(r, "cliente_id")));
            Post<CadastrarClientePfViewModel>(app, banco, "cliente/cadastrar_pf", (m, r) => banco.CadastrarPf(m));
            Post<Cliente>(app, banco, "cliente/enviar_informacoes_iniciais_pj", (m, r) => banco.InformacoesIniciaisPj(m));
            Post<Cliente>(app, banco, "cliente/enviar_informacoes_detalhadas_pj", (m, r) => banco.InformacoesDetalhadasPj(m));
            Post<Endereco>(app, banco, "cliente/enviar_endereco", (m, r) => banco.EnviarEndereco(m));
            Post<Emprestimo>(app, banco, "cliente/enviar_pedido_emprestimo", (m, r) => banco.PedidoEmprestimo(m));

            // Contas.
            Get(app, banco, "conta/buscar_contas", r => banco.BuscarContas(Inteiro(r, "cliente_id"), Site(r)));
            Get(app, banco, "conta/deletar_conta", r => banco.DeletarConta(Inteiro(r, "conta_id"), Inteiro(r, "cliente_id")));
            Post<PagarOutraContaViewModel>(app, banco, "conta/pagar_outra_conta", (m, r) => banco.PagarOutraConta(m));
            Get(app, banco, "conta/buscar_qnt_cartoes", r => banco.QntCartoes(Inteiro(r, "conta_id")));
            Post<EnviarDocumentosViewModel>(app, banco, "conta/enviar_documentos", (m, r) => banco.EnviarDocumentos(m));
            Get(app, banco, "conta/enviar_pagamento_permitido", r => banco.PagamentoPermitido(Inteiro(r, "conta_id"), Inteiro(r, "cliente_id")));
            Post<EnviarPagamentoViewModel>(app, banco, "conta/enviar_pagamento", (m, r) => banco.EnviarPagamento(m, Site(r)));
            Post<ConfirmarPagamentoViewModel>(app, banco, "conta/confirmar_pagamento", (m, r) => banco.ConfirmarPagamento(m));

            // Páginas abertas no navegador do telefone.
            Mapear(app, "conta/foto/{chave}", contexto =>
            {
                byte[] foto;

                lock (banco)
                    foto = banco.FotoConta((string)contexto.Request.RouteValues["chave"]);

                return foto == null ? Pagina(contexto, 404, "Conta não encontrada.") : Results.Bytes(foto, TipoImagem(foto));
            });
            Mapear(app, "conta/comprovante/{chave}", contexto =>
            {
                string html;

                lock (banco)
                    html = banco.Comprovante((string)contexto.Request.RouteValues["chave"]);

                return html == null ? Pagina(contexto, 404, "Comprovante não encontrado.") : Results.Content(html, "text/html; charset=utf-8");
            });
            Mapear(app, "cielo/autenticar/{token}", contexto =>
            {
                string html;

                lock (banco)
                    html = banco.AutenticarCielo((string)contexto.Request.RouteValues["token"]);

                return html == null ? Pagina(contexto, 404, "Pagamento não encontrado.") : Results.Content(html, "text/html; charset=utf-8");
            });

            // ViaCEP.
            Mapear(app, "ws/{cep}/json", contexto =>
            {
                // Whatever the CEP looks like, the answer goes out with status 200 unless
                // BuscarCep throws. ViaCEP itself answers a CEP of invalid format with 400 (Bad
                // Request).
                lock (banco)
                    return Results.Json(banco.BuscarCep((string)contexto.Request.RouteValues["cep"]), Json);
            });

            return app;
        }

        // ASP.NET's routing takes "auth/login" and "auth/login/" alike.
        private static void Post<T>(WebApplication app, Banco banco, string rota, Func<T, HttpRequest, Resposta> acao) where T : class
        {
            app.MapPost("/" + rota, async (HttpContext contexto) =>
            {
                T modelo = null;

                try
                {
                    modelo = await contexto.Request.ReadFromJsonAsync<T>(Json);
                }
                catch (Exception)
                {
                }

                if (modelo == null)
                    return Results.Json(Resposta.Falha("Dados inválidos."), Json);

                lock (banco)
                    return Results.Json(acao(modelo, contexto.Request), Json);
            });
        }

        private static void Get(WebApplication app, Banco banco, string rota, Func<HttpRequest, Resposta> acao)
        {
            Mapear(app, rota, contexto =>
            {
                lock (banco)
                    return Results.Json(acao(contexto.Request), Json);
            });
        }

        private static void Mapear(WebApplication app, string rota, Func<HttpContext, IResult> acao)
        {
            app.MapGet("/" + rota, (HttpContext contexto) => acao(contexto));
        }

        private static int Inteiro(HttpRequest requisicao, string nome)
        {
            return int.TryParse(requisicao.Query[nome], out var valor) ? valor : 0;
        }

        private static string Site(HttpRequest requisicao)
        {
            return $"{requisicao.Scheme}://{requisicao.Host}";
        }

        private static IResult Pagina(HttpContext contexto, int status, string texto)
        {
            return Results.Content($"<html><head><meta charset=\"utf-8\"></head><body><p>{texto}</p></body></html>", "text/html; charset=utf-8", null, status);
        }

        private static string TipoImagem(byte[] foto)
        {
            if (foto.Length > 3 && foto[0] == 0xFF && foto[1] == 0xD8)
                return "image/jpeg";

            if (foto.Length > 3 && foto[0] == 0x89 && foto[1] == 0x50 && foto[2] == 0x4E && foto[3] == 0x47)
                return "image/png";

            return "application/octet-stream";
        }
    }
}
