/*
 * Declares a login response that adds nothing to the base Response.
 */
namespace AlnoLor
{
    using LTNet;

    internal class LoginResponse : Response
    {
    }
}
