// Stands in for SignaturePad.Forms.SignatureImageFormat.
namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png,
        Jpeg
    }
}
