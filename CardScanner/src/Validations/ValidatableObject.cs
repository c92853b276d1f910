/*
 * Wraps a bindable value together with a list of rules; Validate runs each rule on the current
 * value, keeps the messages of failing rules in Errors and sets IsValid, raising change
 * notifications for bindings.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CardScanner.Validations;

public class ValidatableObject<T> : ObservableObject, IValidity
{
    #region Fields
    private IEnumerable<string> _errors;
    private bool _isValid;
    private T? _value;
    #endregion

    #region Properties
    public IEnumerable<string> Errors
    {
        get => _errors;
        private set => SetProperty(ref _errors, value);
    }
    public bool IsValid
    {
        get => _isValid;
        private set => SetProperty(ref _isValid, value);
    }
    public T? Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }
    public List<IValidationRule<T>> Validations { get; } = [];
    #endregion

    #region Constructors
    public ValidatableObject()
    {
        // Starts valid with no errors, so a field reads as valid before its first Validate call.
        _isValid = true;
        _errors = [];
    }
    #endregion

    #region Methods
    public bool Validate()
    {
        // Rules are checked in list order, so their messages keep that order.
        Errors = Validations?
            .Where(v => !v.Check(Value!))
            .Select(v => v.ValidationMessage)
            .ToArray()
            ?? [];

        IsValid = !Errors.Any();

        return IsValid;
    }
    #endregion
}
