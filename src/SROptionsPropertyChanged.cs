    /// <summary>
    /// Callback signature taking a sender and the changed property's name.
    /// </summary>
    public delegate void SROptionsPropertyChanged(object sender, string propertyName);
