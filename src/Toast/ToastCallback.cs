namespace Toast
{
    // [define callback]
    public delegate void ToastCallback<TResult>(ToastResult result, TResult value);
}
