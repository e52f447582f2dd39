// Stands in for Jarvis.Components.Xamarin.Forms: the kinds of text an entry takes, which set its mask and its check.
namespace Jarvis.Components.Xamarin.Forms.Views
{
    public enum KeyboardType
    {
        Default,
        Text,
        Cpf,
        Cnpj,
        Cep,
        Cellphone,
        Celular = Cellphone,
        Phone,
        Date,
        Email,
        Cash,
        Money = Cash,
        Numeric,
        DecimalNumber
    }
}
