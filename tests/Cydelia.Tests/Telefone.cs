extern alias api;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Cydelia.App.Utils;
using Jarvis.Components.Xamarin.Forms.Views;
using Microsoft.AspNetCore.Builder;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cydelia.Tests
{
    // Cada teste: o servidor substituto novo em 127.0.0.1, uma instalação nova do app (pasta de dados nova) e o App real
    // no telefone, operado como uma pessoa opera: tocar, digitar, escolher, responder alertas, ler a tela.
    public abstract class Telefone : IDisposable
    {
        /// <summary>
        /// Static because Console.SetOut is process-wide. Output from earlier tests stays here, so
        /// Enviado takes only the last match.
        /// </summary>
        static readonly StringWriter enviados = new StringWriter();
        readonly WebApplication servidor;

        protected const string Cpf = "529.982.247-25";
        protected const string Celular = "(11) 98765-1234";
        protected readonly string Foto = Path.GetTempFileName();

        protected Telefone()
        {
            // The server "sends" its SMS messages to the console. The writer is synchronized
            // because server threads write to it.
            Console.SetOut(TextWriter.Synchronized(enviados));
            // Port 0 binds a free port. The real address exists only after StartAsync, so it is
            // read afterwards.
            servidor = api::Cydelia.Api.Servidor.Criar(new[] { "--urls", "http://127.0.0.1:0" });
            servidor.StartAsync().Wait();
            // The trailing slash makes relative paths append to the base address instead of
            // replacing its last segment.
            Environment.SetEnvironmentVariable("CYDELIA_API_URL", servidor.Urls.First() + "/");
            // A new data folder makes each test a fresh installation. Because of this and the
            // console swap, tests cannot run in parallel.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            // These fixed bytes are the photo for every attachment and every camera capture.
            File.WriteAllBytes(Foto, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4 });
        }

        public void Dispose() => servidor.StopAsync().Wait();

        protected static string Tela => Phone.Screen();

        protected static void Abrir(bool apresentacaoExibida = true)
        {
            if (apresentacaoExibida)
                Settings.ApresentacaoExibida = true;
            Phone.Start(() => new Cydelia.App.App());
        }

        // O último código de confirmação ou senha nova que o servidor "enviou" por SMS.
        protected static string Enviado(string padrao = @"é (\d{4})\.") => Regex.Matches(enviados.ToString(), padrao).Last().Groups[1].Value;

        protected static T Campo<T>(string nome) where T : VisualElement => (T)Phone.Find(nome);

        // O número, na tela, da linha que contém o trecho (a última, se pedida).
        protected static string Numero(string trecho, bool ultima = false)
        {
            // Screen lines look like "[n] text", and n is what Tap and Type accept. With no
            // matching line, First and Last throw.
            var numeros = Regex.Matches(Tela, @"^\[(\d+)\] .*" + Regex.Escape(trecho), RegexOptions.Multiline).Select(m => m.Groups[1].Value);
            return ultima ? numeros.Last() : numeros.First();
        }

        protected static void Preencher(params (string Campo, string Texto)[] campos)
        {
            foreach (var (campo, texto) in campos)
                Phone.Type(campo, texto);
        }

        protected void Anexar(string link)
        {
            Phone.Camera(Foto);
            Phone.Tap(link);
        }

        // Abre o navegador do computador no endereço que o telefone abriu.
        protected static string Navegar(string uri) => new HttpClient().GetStringAsync(uri).GetAwaiter().GetResult();

        protected static byte[] Baixar(string uri) => new HttpClient().GetByteArrayAsync(uri).GetAwaiter().GetResult();

        // Cria a conta PF pelas páginas do app (Login > CRIAR CONTA > PESSOA > SOLICITE AQUI) até "Parabéns!".
        protected void CadastrarPf(string senha = "Segredo1", string valor = "600", string parcelas = "3")
        {
            Phone.Tap("CRIAR CONTA");
            Phone.Tap("SOLICITE AQUI");
            InformacoesPessoais(senha);
            Preencher(("textValor", valor), ("textParcelas", parcelas));
            Phone.Tap("SIMULAR");
            Phone.Tap("AVANÇAR");
            Anexar("ANEXAR BOLETO");
            Preencher(("textDescricao", "Conta de luz"), ("textCodigo", Enviado()));
            Phone.Tap("AVANÇAR");
            Assert.Contains("Parabéns!", Tela);
        }

        protected static void InformacoesPessoais(string senha = "Segredo1")
        {
            Preencher(("textNome", "joão da silva"), ("textCPF", Cpf), ("textDataNascimento", "10/05/1990"),
                ("textCelular", Celular), ("textEmail", "joao@exemplo.com"), ("textSenha", senha));
            Phone.Tap("checkTermos");
            Phone.Tap("AVANÇAR");
        }

        protected static void Entrar(string senha = "Segredo1")
        {
            Preencher(("textCPF", Cpf), ("textSenha", senha));
            Phone.Tap("LOGIN");
        }

        // Um cliente com uma conta, na Home.
        protected void Cliente(string valor = "600")
        {
            Abrir();
            CadastrarPf(valor: valor);
            Phone.Tap("OK");
            Entrar();
            Assert.Contains("Minhas contas", Tela);
        }

        // Envia documento, selfie e os cartões (últimos dígitos) da primeira conta da lista.
        protected void EnviarDocumentos(params string[] cartoes)
        {
            Phone.Tap("ENVIAR DOCUMENTOS");
            Anexar("ANEXAR DOCUMENTO");
            Anexar("ANEXAR SELFIE");
            // The first card slot already exists, and each extra card needs ADICIONAR CARTÃO.
            // Using the last slot fills the newly added one.
            for (var i = 0; i < cartoes.Length; i++)
            {
                if (i > 0)
                    Phone.Tap("ADICIONAR CARTÃO");
                Anexar(Numero("ANEXAR CARTÃO", ultima: true));
                Phone.Type(Numero("4 últimos dígitos", ultima: true), cartoes[i]);
            }
            Phone.Tap("ENVIAR");
        }

        protected static void Pagar(string cartao, string bandeira, string numero, string valor = null)
        {
            Phone.Pick("radioCartao", "Cartão final " + cartao);
            Phone.Pick("radioBandeira", bandeira);
            Preencher(("textNumeroCartao", numero), ("textValidade", "12/2030"), ("textCodigoSeguranca", "123"),
                ("textNomeCartao", "JOAO DA SILVA"), ("textCpfTitular", Cpf), ("textCEP", "01310-100"), ("textNumero", "1000"));
            // With null, the amount field keeps whatever it already has.
            if (valor != null)
                Phone.Type("textValorDesejaPagar", valor);
            // Tapping toggles the box. Pagar runs several times on the same page, so a blind tap
            // would uncheck it.
            if (!Campo<CheckBox>("checkTermos").Checked)
                Phone.Tap("checkTermos");
            Phone.Tap("ENVIAR");
        }
    }
}
