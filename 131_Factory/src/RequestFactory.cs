/// <summary>
/// Wraps each given request in a new RequestHandler per call.
/// </summary>
public class RequestFactory : IRequestFactory
{
    public RequestFactory()
    {
    }

    public IRequestHandler CreateHandler(IRequest request)
    {
        return new RequestHandler(request);
    }
}
